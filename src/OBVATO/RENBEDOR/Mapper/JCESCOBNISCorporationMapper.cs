/*
 * Converts between the RENBEDOR SOAP format, where each record is an array of name/value pairs,
 * and the JCESCOBNIS objects used by the business tools. Most reads look fields up by name after
 * building a dictionary; name history and amalgamating corporations instead read the first two
 * values by position. Addresses accept either LineN or Address_LineN field names and split the
 * last line into country and postal code using a Canadian postal-code pattern. The write methods
 * produce Address_LineN and administrator fields with instance 1, in a form the read methods
 * accept back. All read methods except MapAdministrator leave their out value null when nothing
 * usable is found.
 */
using OBVATO.RENBEDOR.RENBEDORSoap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace OBVATO.RENBEDOR.Mapper
{
    public static class JCESCOBNISCorporationMapper
    {
        /// <summary>
        /// en-US culture used for every date parse and format here, so month/day order does not
        /// depend on the server's culture.
        /// </summary>
        private static CultureInfo provider = new CultureInfo("en-US");
        public const string	c_ReportedAsNotApplicable = "REPORTED AS NOT APPLICABLE";
        public const string c_ElectronicFiling = "(ELECTRONIC FILING)";

        public const string c_Address_ = "Address_";
        /// <summary>
        /// The pattern is case-sensitive and unanchored, and the middle space is optional.
        /// GetPostalCode takes its first match anywhere in the text, so "A1A1A1" also matches, but
        /// lowercase letters do not.
        /// </summary>
        public const string c_CanadianPostalCodeRegEx = @"[ABCEGHJKLMNPRSTVXY][0-9][ABCEGHJKLMNPRSTVWXYZ] ?[0-9][ABCEGHJKLMNPRSTVWXYZ][0-9]";
        public const string c_usZipRegEx = @"^\d{5}(?:[-\s]\d{4})?$";
        public const string c_CorporateDocumentDateFormat = "MM/dd/yyyy";

        public const string c_DateFormat = "yyyy/MM/dd";
        private const string c_CultureInfoProvider = "en-US";

        public const string c_AddressLine1 = "Address_Line1";
        public const string c_AddressLine2 = "Address_Line2";
        public const string c_AddressLine3 = "Address_Line3";
        public const string c_AddressLine4 = "Address_Line4";
        public const string c_AddressLine5 = "Address_Line5";
        public const string c_AddressLine6 = "Address_Line6";
        public const string c_AddressLine7 = "Address_Line7";

        public const string c_Line1 = "Line1";
        public const string c_Line2 = "Line2";
        public const string c_Line3 = "Line3";
        public const string c_Line4 = "Line4";
        public const string c_Line5 = "Line5";
        public const string c_Line6 = "Line6";
        public const string c_Line7 = "Line7";

        public const string c_ActCode = "Act_Code";
        public const string c_Description = "Description";
        public const string c_Form = "Form";
        public const string c_Date = "Date";


        private const string c_Name1 = "Name1";
        private const string c_Name2 = "Name2";
        private const string c_Name3 = "Name3";
        private const string c_DateBegan = "Date Began";
        private const string c_FirstDirector = "First Director";
        private const string c_Designation = "Designation";
        private const string c_OfficerType = "Officer Type";
        private const string c_ResidentCanadian = "Resident Canadian";

        /// <summary>
        /// Accepted address field names. MapAddress tries the plain LineN set first and falls back
        /// to the Address_ prefixed set, which is also the set MapAddress(JCESCOBNISAddress)
        /// writes.
        /// </summary>
        private static string[] jurisdictionAddressFieldList = new string[] { c_AddressLine1, c_AddressLine2, c_AddressLine3, c_AddressLine4, c_AddressLine5, c_AddressLine6, c_AddressLine7 };
        private static string[] addressFieldList = new string[] { c_Line1, c_Line2, c_Line3, c_Line4, c_Line5, c_Line6, c_Line7 };
        /// <summary>
        /// MapLastDocumentRecorded keeps only these names, so other fields in the group are ignored
        /// and cannot collide in its dictionary.
        /// </summary>
        private static string[] lastDocrecFieldList = new string[] { c_ActCode, c_Description, c_Form, c_Date };
        private static string[] administratorFieldList = new string[] { c_Name1, c_Name2, c_Name3, c_DateBegan, c_FirstDirector, c_Designation, c_OfficerType, c_ResidentCanadian };

        public static void MapAddress(RENBEDORGroup aAddress, out JCESCOBNISAddress destAddress)
        {
            MapAddress(aAddress.values, out destAddress);
        }

        /// <summary>
        /// Fills destAddress only when a Line1 field exists. It first keeps the LineN fields and,
        /// failing that, the Address_LineN fields with the prefix removed, so both forms feed the
        /// same LineN keys. Line1 to Line6 go straight to COLine, the two street lines, Suite, City
        /// and Province, and Line7 is split into country and postal code. Two fields with the same
        /// name in the kept set make ToDictionary throw.
        /// </summary>
        public static void MapAddress(RENBEDORValue[] aAddress, out JCESCOBNISAddress destAddress)
        {
            bool addressExist = true;
            destAddress = null;

            Dictionary<string, string> addressValues = aAddress.Where(aFields => addressFieldList.Contains(aFields.name)).ToDictionary(x => x.name, x => x.value);
            if (!addressValues.ContainsKey(c_Line1))
            {
                addressValues = aAddress.Where(aFields => jurisdictionAddressFieldList.Contains(aFields.name)).ToDictionary(x => x.name.Replace(c_Address_, String.Empty), x => x.value);
                if (!addressValues.ContainsKey(c_Line1))
                {
                    addressExist = false;
                }
            }

            if (addressExist)
            {
                string postalCode = String.Empty;
                string country = String.Empty;
                string countryAndPostalCode = Utils.GetFieldValue(addressValues, c_Line7);
                //Retire le zipcode de la ligne du pays
                if (!String.IsNullOrEmpty(countryAndPostalCode))
                {
                    postalCode = GetPostalCode(countryAndPostalCode);
                    // Example: Line7 "CANADA A1A 1A1" gives postal code "A1A 1A1" and country
                    // "CANADA". With no match, the whole line with trailing spaces trimmed becomes
                    // the country and the postal code stays empty. Replace removes every copy of
                    // the matched code.
                    country = String.IsNullOrEmpty(postalCode) ? countryAndPostalCode.TrimEnd() : countryAndPostalCode.Replace(postalCode, "").TrimEnd();
                }

                destAddress = new JCESCOBNISAddress() { COLine = Utils.GetFieldValue(addressValues, c_Line1), 
                                                        MainStreetNumberName = Utils.GetFieldValue(addressValues, c_Line2),
                                                        SecondMainStreetNumberName = Utils.GetFieldValue(addressValues, c_Line3), 
                                                        Suite = Utils.GetFieldValue(addressValues, c_Line4),
                                                        City = Utils.GetFieldValue(addressValues, c_Line5), 
                                                        Province = Utils.GetFieldValue(addressValues, c_Line6),
                                                        Country = country,
                                                        PostalCode = postalCode
                                                        };
            }            
        }

        /// <summary>
        /// Writes the Address_LineN form, which MapAddress reads through its fallback. Line7 is
        /// Country, a space and PostalCode, so an empty postal code leaves a trailing space that
        /// the read side trims off.
        /// </summary>
        public static RENBEDORValue[] MapAddress(JCESCOBNISAddress address)
        {
            List<RENBEDORValue> values = new List<RENBEDORValue>();
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine1, value = address.COLine });
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine2, value = address.MainStreetNumberName });
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine3, value = address.SecondMainStreetNumberName });
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine4, value = address.Suite });
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine5, value = address.City });
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine6, value = address.Province });
            values.Add(new RENBEDORValue { instance = 1, name = c_AddressLine7, value = address.Country + " " + address.PostalCode });
            return values.ToArray();
        }

        /// <summary>
        /// Keeps only Act_Code, Description, Form and Date; if none of them is present, the output
        /// stays null. Otherwise a record is always produced, even when its Date is null.
        /// </summary>
        public static void MapLastDocumentRecorded(RENBEDORGroup lastDocument, out JCESCOBNISLastDocumentRecorded lastDocumentRecorded)
        {
            lastDocumentRecorded = null;
            Dictionary<string, string> values = lastDocument.values.Where(values => lastDocrecFieldList.Contains(values.name)).ToDictionary(x => x.name, x => x.value);
            if (values.Count > 0)
            {
                // The "(ELECTRONIC FILING)" marker is removed from the date text and trailing
                // spaces are trimmed before parsing.
                string dateWithoutFFFormat = Utils.GetFieldValue(values, c_Date).Replace(c_ElectronicFiling, "").TrimEnd();
                DateTime? lastDocDate = null;
                // Parsing uses the en-US culture, so month comes before day. A FormatException is
                // only written to the console, and the record keeps a null Date instead of
                // failing.
                try
                {
                     DateTime documentDate = DateTime.Parse(dateWithoutFFFormat, provider);
                     lastDocDate = documentDate;
                    
                }
                catch (FormatException e)
                {
                    Console.WriteLine("Date Format Exception: {0}", e.Message);
                }
                lastDocumentRecorded = new JCESCOBNISLastDocumentRecorded() { Act_Code = Utils.GetFieldValue(values, c_ActCode),
                                                                                Description = Utils.GetFieldValue(values, c_Description),
                                                                                Form = Utils.GetFieldValue(values, c_Form),
                                                                                Date = lastDocDate};
            }
        }

        /// <summary>
        /// Reads each group by position: value 0 is the corporate name and value 1 the effective
        /// date in MM/dd/yyyy form. Every group needs at least two values, and groups where either
        /// value is empty are dropped. The output is null rather than an empty list when no group
        /// remains.
        /// </summary>
        public static void MapCorporateNameHistory(List<RENBEDORGroup> corporateNameHistoryGroups, out List<JCESCOBNISCorporateNameHistory> corporateNameHistory)
        {
            corporateNameHistory = null;
            List<JCESCOBNISCorporateNameHistory> nameHistories = corporateNameHistoryGroups.Select(grp => grp.values).Where(corpNameHistory => !string.IsNullOrEmpty(corpNameHistory[0].value) && !string.IsNullOrEmpty(corpNameHistory[1].value)).Select(corpNameHistory => new JCESCOBNISCorporateNameHistory()
            {
                CorporateName = string.IsNullOrEmpty(corpNameHistory[0].value) ? string.Empty : corpNameHistory[0].value,
                EffectiveDate = Utils.ParseDateTime(corpNameHistory[1].value, c_CorporateDocumentDateFormat, provider)
            }).ToList();
            if (nameHistories != null && nameHistories.Count > 0)
            {
                corporateNameHistory = nameHistories;
            }
        }

        /// <summary>
        /// Same positional layout as the name history: value 0 is the name and value 1 the
        /// corporation number. Convert.ToInt64 throws FormatException on non-numeric text and
        /// OverflowException beyond the Int64 range. The output is null when no group remains.
        /// </summary>
        public static void MapAmalgamatingCorporation(List<RENBEDORGroup> amlgCorporationGroups, out List<JCESCOBNISAmalgamatingCorporation> amalgamatingCorporations)
        {
            amalgamatingCorporations = null;
            List<JCESCOBNISAmalgamatingCorporation> amalgamatingCorporationList = amlgCorporationGroups.Select(grp => grp.values).Where(amalgValues => !String.IsNullOrEmpty(amalgValues[0].value) && !String.IsNullOrEmpty(amalgValues[1].value))
                 .Select(amalgValues => new JCESCOBNISAmalgamatingCorporation()
                 {
                     CorporateName = string.IsNullOrEmpty(amalgValues[0].value) ? string.Empty : amalgValues[0].value,
                     CorporateNumber = Convert.ToInt64(string.IsNullOrEmpty(amalgValues[1].value) ? "0" : amalgValues[1].value)
                 }).ToList();
            if (amalgamatingCorporationList != null && amalgamatingCorporationList.Count > 0)
            {
                amalgamatingCorporations = amalgamatingCorporationList;
            }
        }

        /// <summary>
        /// Maps every group without filtering, so the count of administrators equals the count of
        /// groups; an empty input list yields null, not an empty list.
        /// </summary>
        public static void MapAdministrators(List<RENBEDORGroup> administratorGroups, out List<JCESCOBNISAdministrator> administrators)
        {
            administrators = null;
            List<JCESCOBNISAdministrator> administratorsList = new List<JCESCOBNISAdministrator>();
            foreach (RENBEDORGroup grp in administratorGroups)
            {
                JCESCOBNISAdministrator admin;
                MapAdministrator(grp, out admin);
                administratorsList.Add(admin);
            }
            if (administratorsList.Count > 0)
            {
                administrators = administratorsList;
            }
        }

        /// <summary>
        /// Builds the dictionary from all values of the group, so any repeated field name, such as
        /// an address line given twice, makes ToDictionary throw. DateBegan is read with the
        /// MM/dd/yyyy format and the en-US culture.
        /// </summary>
        public static void MapAdministrator(RENBEDORGroup administratorValues, out JCESCOBNISAdministrator administrator)
        {
            Dictionary<string, string> values = administratorValues.values.ToDictionary(g => g.name, g => g.value);
            administrator = new JCESCOBNISAdministrator()
            {
                FirstName = Utils.GetFieldValue(values, c_Name1),
                MiddleName = Utils.GetFieldValue(values, c_Name2),
                LastName = Utils.GetFieldValue(values, c_Name3),
                DateBegan = Utils.GetDateTimeFieldValue(values, c_DateBegan, c_CorporateDocumentDateFormat, provider),
                FirstDirector = Utils.GetFieldValue(values, c_FirstDirector),
                Designation = Utils.GetFieldValue(values, c_Designation),
                OfficerType = Utils.GetFieldValue(values, c_OfficerType),
                ResidentCanadian = Utils.GetFieldValue(values, c_ResidentCanadian)
            };
            JCESCOBNISAddress adr = null;
            // The address lines sit in the same value array as the name fields, so that array is
            // reused. MailingAddress stays null when it has neither Line1 nor Address_Line1.
            MapAddress(administratorValues.values, out adr);
            administrator.MailingAddress = adr;
        }

        /// <summary>
        /// Inverse of MapAdministrator, without the address. A null DateBegan gives a null value.
        /// </summary>
        public static RENBEDORValue[] MapAdministrators(JCESCOBNISAdministrator administrator)
        {
            List<RENBEDORValue> values = new List<RENBEDORValue>();
            values.Add(new RENBEDORValue { instance = 1, name = c_Name1, value = administrator.FirstName });
            values.Add(new RENBEDORValue { instance = 1, name = c_Name2, value = administrator.MiddleName });
            values.Add(new RENBEDORValue { instance = 1, name = c_Name3, value = administrator.LastName });
            // Uses the same MM/dd/yyyy format and en-US culture that MapAdministrator passes when
            // reading DateBegan.
            values.Add(new RENBEDORValue { instance = 1, name = c_DateBegan, value = administrator.DateBegan.HasValue ? administrator.DateBegan.Value.ToString(c_CorporateDocumentDateFormat, provider) : null });
            values.Add(new RENBEDORValue { instance = 1, name = c_FirstDirector, value = administrator.FirstDirector });
            values.Add(new RENBEDORValue { instance = 1, name = c_Designation, value = administrator.Designation });
            values.Add(new RENBEDORValue { instance = 1, name = c_OfficerType, value = administrator.OfficerType });
            values.Add(new RENBEDORValue { instance = 1, name = c_ResidentCanadian, value = administrator.ResidentCanadian });
            return values.ToArray();
        }

        /// <summary>
        /// Returns the first Canadian-pattern match in the text, or an empty string when the text
        /// is null, empty or has no match, since Match.Value is empty for a failed match.
        /// </summary>
        private static string GetPostalCode(string valueToSplit)
        {
            string postalCode = string.Empty;
            if (!String.IsNullOrEmpty(valueToSplit))
            {
                Regex rPostalCode = new Regex(c_CanadianPostalCodeRegEx);
                Match match = rPostalCode.Match(valueToSplit);
                postalCode = match.Value;
            }
            return postalCode;
        }
    }

  

}
