/*
 * Converts a corporation's initial return between the UI object model and RENBEDOR data, which is
 * a set of named groups of name/value fields. ConvertBack builds the outgoing payload. It calls
 * one private Convert method per section and collects the groups in a fixed order, alongside three
 * top-level values. ConvertRENBEDORDataToNoticeOfChange goes the other way: it creates an empty
 * return, and each Fill method finds its group by name and copies fields into the return's
 * existing sub-objects. The string constants are the group names, field keys and coded values that
 * both directions use.
 */
using OBVATO.Core.DataObjects;
using OBVATO.RENBEDOR.RENBEDORSoap;
using System.Globalization;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Maps a corporation's initial return to and from grouped RENBEDOR field/value records. All members
    /// are static and the class holds no per-call state.
    /// </summary>
    public class JCESCInitialReturnMapper
    {
        /// <summary>
        /// Used for parsing dates read back from RENBEDOR data, so "MM/dd/yyyy" values always read as
        /// month first, whatever the thread culture is.
        /// </summary>
        private static CultureInfo provider = new CultureInfo("en-US");

        /// <summary>
        /// Shared format for every date written to or read from RENBEDOR fields. For example, 5 March
        /// 2021 becomes "03/05/2021".
        /// </summary>
        public const string c_EffectiveFilingDateFormat = "MM/dd/yyyy";
        /// <summary>
        /// Written as the Jurisdiction value of the corporation group and as the Province value of
        /// both the head office and the specified mailing address, whatever the input holds.
        /// </summary>
        private const string c_Ontario = "ON";
        private const string c_CultureInfoProvider = "en-US";

        #region Corporation Name
        /// <summary>
        /// Used both as the group name and as the key of the name field inside that group.
        /// FillCorporationName looks the group up by this string and then reads the field by the
        /// same string.
        /// </summary>
        private const string c_CorporationName = "Corporation Name";
        private const string c_Language = "Language";
        private const string c_LanguageCode = "Language Code";
        private const string c_CorpoStatus = "Corporation Status";
        /// <summary>
        /// ConvertCorporationName writes the number under this key. FillCorporationName reads it
        /// under c_CorpNo.
        /// </summary>
        private const string c_OntCorpNo = "Ontario Corporation Number";
        private const string c_CorpNo = "Corporation Number";
        private const string c_TypeOfCorporation = "Type of Corporation";
        private const string c_DateInco = "Date of Incorporation";
        private const string c_Jurisdiction = "Jurisdiction";
        private const string c_Share = "Share";
        /// <summary>
        /// Paired constants: a not-for-profit corporation is sent with this type and share letter
        /// "N", and any other corporation with c_ProfitCie and share letter "S".
        /// </summary>
        private const string c_NonProfitCie = "NOT-FOR-PROFIT CORPORATION";
        private const string c_NonProfitCieShareLetter = "N";
        private const string c_ProfitCie = "ONTARIO BUSINESS CORP.";
        private const string c_ProfitCieShareLetter = "S";
        #endregion

        #region Address
        private const string c_HOAddress = "Registered/Head Office";
        private const string c_StreetName = "Street Name";
        private const string c_StreetNumber = "Street Number";
        private const string c_SuiteNumber = "Suite Number";
        private const string c_CareOf = "Attention/Care of";
        private const string c_City = "City";
        private const string c_Province = "Province";
        private const string c_PostalCode = "Postal Code";
        private const string c_Country = "Country";
        /// <summary>
        /// Country Code and Province Code are the keys that both address Fill methods read.
        /// Outgoing addresses are written under c_Country and c_Province.
        /// </summary>
        private const string c_CountryCode = "Country Code";
        private const string c_ProvinceCode = "Province Code";

        private const string c_MailingAdd = "Mailing Address";
        /// <summary>
        /// mailingChoice is sent with one of the three values below. Each value maps to one
        /// ESCIRMailingChoice member in ConvertMailingAddress and FillMailingAddress.
        /// </summary>
        private const string c_MailingChoice = "mailingChoice";
        private const string c_AddressAsSpecified = "Address as specified";
        private const string c_SameAsRegisteredOffice = "Same As Registered Office";
        private const string c_NotApplicable = "Not applicable";

        #endregion

        #region Director officer Infos
        /// <summary>
        /// Group name that FillDirectorOfficers searches for. ConvertDirectorOfficer names its
        /// groups "Director/Officer Information".
        /// </summary>
        private const string c_AdministatorInfos = "Administrator Information";
        private const string c_FirstName = "First Name";
        private const string c_MiddleName = "Middle Name";
        private const string c_LastName = "Last Name";
        private const string c_CDNRes = "Canadian Resident";
        /// <summary>
        /// Public yes/no codes. FillDirectorOfficers compares the Canadian Resident field against
        /// c_Yes only, so any other value, including c_No, leaves residency unset.
        /// </summary>
        public const string c_Yes = "Y";
        public const string c_No = "N";
        /// <summary>
        /// Start and cease date keys for each role, all in MM/dd/yyyy. Only the director pair is
        /// read back by FillDirectorOfficers.
        /// </summary>
        private const string c_DirectorStartDate = "Director Start Date";
        private const string c_DirectorCeaseDate = "Director Cease Date";
        private const string c_PresidentStartDate = "President Start Date";
        private const string c_PresidentCeaseDate = "President Cease Date";
        private const string c_SecretaryStartDate = "Secretary Start Date";
        private const string c_SecretaryCeaseDate = "Secretary Cease Date";
        private const string c_TreasurerStartDate = "Treasurer Start Date";
        private const string c_TreasurerEndDate = "Treasurer Cease Date";
        private const string c_OtherStartDate = "Other Start Date";
        private const string c_OtherEndDate = "Other Cease Date";
        private const string c_OtherTitle = "Other Title";

        #endregion
        /// <summary>
        /// Builds the full RENBEDOR payload for one return. Groups go in this order: corporation name,
        /// head office (when present), mailing address, one group per director/officer, then the
        /// filing person.
        /// </summary>
        public static RENBEDORData ConvertBack(JCESCInitialReturn initReturn, string ClientRef)
        {
            // Top-level values that travel beside the groups. Only the client reference comes from
            // the caller; cost center is always "Regular" and comments is always empty.
            RENBEDORValue clientRef = Utils.RENBEDORValue(1, "Client Reference", ClientRef);
            RENBEDORValue costCenterValue = Utils.RENBEDORValue(1, "Cost Center", "Regular");
            RENBEDORValue commentValue = Utils.RENBEDORValue(1, "Comments", "");

            // The groups are sent in the order they are added here, since ToArray keeps list
            // order.
            System.Collections.Generic.List<RENBEDORGroup> GroupList = new System.Collections.Generic.List<RENBEDORGroup>();

            RENBEDORGroup CorpoNameGroup = ConvertCorporationName(initReturn.CorporationName);
            GroupList.Add(CorpoNameGroup);

            // RegisteredOfficeAddress itself is dereferenced, so it must not be null. Only its
            // inner Address decides whether the head office group is sent at all.
            if (initReturn.RegisteredOfficeAddress.Address != null)
            {
                var RegAdd = ConvertHeadOfficeAddress(initReturn.RegisteredOfficeAddress);
                GroupList.Add(RegAdd);
            }

            RENBEDORGroup MailingGroup = ConvertMailingAddress(initReturn.MailingAddress);
            GroupList.Add(MailingGroup);

            // Counter passed as each director group's Instance, starting at 1. With three
            // directors, the groups get instances 1, 2 and 3 in collection order.
            int i = 1;
            foreach (JCESCIRDirectorOfficer director in initReturn.DirectorOfficers)
            {
                GroupList.Add(ConvertDirectorOfficer(director, i));
                i++;
            }

            // The filing person group is always appended last, after every director group.
            RENBEDORGroup DirectorGroup = ConvertFilingPerson(initReturn.PersonFilings);
            GroupList.Add(DirectorGroup);

            RENBEDORData data = Utils.RENBEDORData(GroupList.ToArray(), new RENBEDORValue[] { clientRef, costCenterValue, commentValue });
            return data;
        }

        #region UI to RENBEDOR Data
        /// <summary>
        /// Builds the single corporation name group. Status is always sent as "0" and jurisdiction
        /// as Ontario. Only the type and share letter depend on the input, through IsNonProfitCie.
        /// </summary>
        private static RENBEDORGroup ConvertCorporationName(JCESCIRCorporationName CorporationName)
        {
            RENBEDORValue FormNoticeType = Utils.RENBEDORValue(1, "Form Notice Type", CorporationName.FormNoticeType);
            RENBEDORValue Language = Utils.RENBEDORValue(1, c_Language, CorporationName.Language);
            RENBEDORValue CorpoName = Utils.RENBEDORValue(1, c_CorporationName, CorporationName.CorporationName);
            RENBEDORValue CorpoStatus = Utils.RENBEDORValue(1, c_CorpoStatus, "0");
            RENBEDORValue CorpoNumber = Utils.RENBEDORValue(1, c_OntCorpNo, CorporationName.CorporationNumber);
            RENBEDORValue TypeOfCorporation = null;
            RENBEDORValue ExtraProvisions = null;
            // Example: IsNonProfitCie true gives type "NOT-FOR-PROFIT CORPORATION" with share "N";
            // false gives "ONTARIO BUSINESS CORP." with share "S".
            if (CorporationName.IsNonProfitCie)
            {
                TypeOfCorporation = Utils.RENBEDORValue(1, c_TypeOfCorporation, c_NonProfitCie);
                ExtraProvisions = Utils.RENBEDORValue(1, c_Share, c_NonProfitCieShareLetter);
            }
            else
            {
                TypeOfCorporation = Utils.RENBEDORValue(1, c_TypeOfCorporation, c_ProfitCie);
                ExtraProvisions = Utils.RENBEDORValue(1, c_Share, c_ProfitCieShareLetter);
            }
            // The invariant culture is passed, so the "/" in the format stays a slash whatever the
            // thread culture is.
            RENBEDORValue IncoDate = Utils.RENBEDORValue(1, c_DateInco, CorporationName.DateOfIncorporation.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
            RENBEDORValue Juris = Utils.RENBEDORValue(1, c_Jurisdiction, c_Ontario);

            // The share value is placed last in the array, after jurisdiction, even though it is
            // built earlier.
            return Utils.RENBEDORGroup(1, c_CorporationName, null, new[] { FormNoticeType, Language, CorpoName, CorpoStatus, CorpoNumber, TypeOfCorporation, IncoDate, Juris, ExtraProvisions });
        }

        /// <summary>
        /// Builds the head office group. Care-of comes from the wrapper, and the street, suite,
        /// city and postal code come from its inner Address, which ConvertBack has already checked
        /// is not null. Province and country are fixed to Ontario and "CA" rather than read from
        /// the input.
        /// </summary>
        private static RENBEDORGroup ConvertHeadOfficeAddress(JCESCRegisteredAddress Address)
        {
            RENBEDORValue StreetNumber = Utils.RENBEDORValue(1, c_StreetNumber, Address.Address.StreetNumber);
            RENBEDORValue StreetName = Utils.RENBEDORValue(1, c_StreetName, Address.Address.StreetName);
            RENBEDORValue SuiteNo = Utils.RENBEDORValue(1, c_SuiteNumber, Address.Address.SuiteNumber);
            RENBEDORValue CareOf = Utils.RENBEDORValue(1, c_CareOf, Address.CareOf);
            RENBEDORValue City = Utils.RENBEDORValue(1, c_City, Address.Address.City);
            RENBEDORValue Province = Utils.RENBEDORValue(1, c_Province, c_Ontario);
            RENBEDORValue PostalCode = Utils.RENBEDORValue(1, c_PostalCode, Address.Address.PostalCode);
            RENBEDORValue Country = Utils.RENBEDORValue(1, c_Country, "CA");
            return Utils.RENBEDORGroup(1, c_HOAddress, null, new[] { StreetNumber, StreetName, SuiteNo, CareOf, City, Province, PostalCode, Country });
        }

        /// <summary>
        /// Chooses one of three shapes for the mailing group from MailingChoice. Only
        /// AddressAsSpecified sends address fields; the other choices send the mailingChoice field
        /// alone.
        /// </summary>
        private static RENBEDORGroup ConvertMailingAddress(JCESCIRMailingAddress Address)
        {
            if (Address.MailingChoice == ESCIRMailingChoice.AddressAsSpecified)
            {
                // Address is dereferenced only in this branch, so it may be null when another
                // choice is selected.
                RENBEDORValue MailingChoice = Utils.RENBEDORValue(1, c_MailingChoice, c_AddressAsSpecified);
                RENBEDORValue StreetNumber = Utils.RENBEDORValue(1, c_StreetNumber, Address.Address.StreetNumber);
                RENBEDORValue StreetName = Utils.RENBEDORValue(1, c_StreetName, Address.Address.StreetName);
                RENBEDORValue SuiteNo = Utils.RENBEDORValue(1, c_SuiteNumber, Address.Address.SuiteNumber);
                RENBEDORValue CareOf = Utils.RENBEDORValue(1, c_CareOf, Address.CareOf);
                RENBEDORValue City = Utils.RENBEDORValue(1, c_City, Address.Address.City);
                RENBEDORValue Province = Utils.RENBEDORValue(1, c_Province, c_Ontario);
                RENBEDORValue PostalCode = Utils.RENBEDORValue(1, c_PostalCode, Address.Address.PostalCode);
                RENBEDORValue Country = Utils.RENBEDORValue(1, c_Country, "CA");
                // mailingChoice is placed after all address fields in the group.
                return Utils.RENBEDORGroup(1, c_MailingAdd, null, new[] { StreetNumber, StreetName, SuiteNo, CareOf, City, Province, PostalCode, Country, MailingChoice });
            }
            else if (Address.MailingChoice == ESCIRMailingChoice.SameAsRegisteredOffice)
            {
                RENBEDORValue MailingChoice = Utils.RENBEDORValue(1, c_MailingChoice, c_SameAsRegisteredOffice);
                // No address fields are sent, even if Address holds data.
                return Utils.RENBEDORGroup(1, c_MailingAdd, null, new[] { MailingChoice });
            }
            else
            {
                // Reached for NotApplicable and for any other enum value not tested above.
                RENBEDORValue MailingChoice = Utils.RENBEDORValue(1, c_MailingChoice, c_NotApplicable);
                return Utils.RENBEDORGroup(1, c_MailingAdd, null, new[] { MailingChoice });
            }
        }

        /// <summary>
        /// Builds one director/officer group, using the caller's Instance so that repeated groups
        /// stay distinct. Name and residence are always sent. Address fields are sent only when
        /// Address is set, and each role date and the other title only when present.
        /// </summary>
        private static RENBEDORGroup ConvertDirectorOfficer(JCESCIRDirectorOfficer Director, int Instance)
        {
            RENBEDORValue FirstName = Utils.RENBEDORValue(1, c_FirstName, Director.FirstName);
            RENBEDORValue MiddleName = Utils.RENBEDORValue(1, c_MiddleName, Director.MiddleName);
            RENBEDORValue LastName = Utils.RENBEDORValue(1, c_LastName, Director.LastName);
            RENBEDORValue IsCDNRes = Utils.RENBEDORValue(1, c_CDNRes, Director.CDNResidence);

            // A list is used because the optional fields below are appended only when they have
            // values.
            var list = new[] { FirstName, MiddleName, LastName, IsCDNRes }.ToList();

            // With a null Address, no address keys appear in the group at all, not even empty
            // ones.
            if (Director.Address != null)
            {
                RENBEDORValue StreetNumber = Utils.RENBEDORValue(1, c_StreetNumber, Director.Address.StreetNumber);
                list.Add(StreetNumber);

                RENBEDORValue StreetName = Utils.RENBEDORValue(1, c_StreetName, Director.Address.StreetName);
                list.Add(StreetName);

                // Suite and additional information are left out when null or empty. The other
                // address fields are sent even when empty.
                if (!string.IsNullOrEmpty(Director.Address.SuiteNumber))
                {
                    RENBEDORValue SuiteNo = Utils.RENBEDORValue(1, c_SuiteNumber, Director.Address.SuiteNumber);
                    list.Add(SuiteNo);
                }

                if (!string.IsNullOrEmpty(Director.Address.AdditionalInformation))
                {
                    RENBEDORValue AdditionalInformation = Utils.RENBEDORValue(1, "Additional Information", Director.Address.AdditionalInformation);
                    list.Add(AdditionalInformation);
                }
                RENBEDORValue City = Utils.RENBEDORValue(1, c_City, Director.Address.City);
                list.Add(City);

                // Province and country take the address's codes, unlike the head office group,
                // which fixes them.
                RENBEDORValue Province = Utils.RENBEDORValue(1, c_Province, Director.Address.ProvinceCode);
                list.Add(Province);

                RENBEDORValue PostalCode = Utils.RENBEDORValue(1, c_PostalCode, Director.Address.PostalCode);
                list.Add(PostalCode);

                RENBEDORValue Country = Utils.RENBEDORValue(1, c_Country, Director.Address.CountryCode);
                list.Add(Country);
            }

            // Each nullable date is sent only when it has a value, formatted with the invariant
            // culture. For example, a director start on 5 March 2021 is sent as "03/05/2021", and
            // a null cease date adds no field.
            if (Director.DirectorStartDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_DirectorStartDate, Director.DirectorStartDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.DirectorCeaseDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_DirectorCeaseDate, Director.DirectorCeaseDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.PresidentStartDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_PresidentStartDate, Director.PresidentStartDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.PresidentCeaseDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_PresidentCeaseDate, Director.PresidentCeaseDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.SecretaryStartDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_SecretaryStartDate, Director.SecretaryStartDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.SecretaryCeaseDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_SecretaryCeaseDate, Director.SecretaryCeaseDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.TreasurerStartDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_TreasurerStartDate, Director.TreasurerStartDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.TreasurerCeaseDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_TreasurerEndDate, Director.TreasurerCeaseDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.OtherStartDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_OtherStartDate, Director.OtherStartDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            if (Director.OtherCeaseDate != null)
            {
                RENBEDORValue Date = Utils.RENBEDORValue(1, c_OtherEndDate, Director.OtherCeaseDate.Value.ToString(c_EffectiveFilingDateFormat, CultureInfo.InvariantCulture));
                list.Add(Date);
            }

            // Other Title is sent only when non-empty, and independently of the Other start or
            // cease dates.
            if (!string.IsNullOrEmpty(Director.OtherTitle))
            {
                RENBEDORValue OtherTitle = Utils.RENBEDORValue(1, c_OtherTitle, Director.OtherTitle);
                list.Add(OtherTitle);
            }

            // This is the only group built with a caller-supplied instance; every other group is
            // built with 1.
            return Utils.RENBEDORGroup(Instance, "Director/Officer Information", null, list.ToArray());
        }

        /// <summary>
        /// The four values are constants set in this method; the name fields and the title
        /// "Director" do not come from PersonFiling.
        /// </summary>
        private static RENBEDORGroup ConvertFilingPerson(JCESCIRPersonFilings PersonFiling)
        {
            RENBEDORValue FirstName = Utils.RENBEDORValue(1, c_FirstName, "Jane");
            RENBEDORValue MiddleName = Utils.RENBEDORValue(1, c_MiddleName, "Q");
            RENBEDORValue LastName = Utils.RENBEDORValue(1, c_LastName, "Doe");
            RENBEDORValue Title = Utils.RENBEDORValue(1, "Title", "Director");

            return Utils.RENBEDORGroup(1, "Person Authorizing The Filing", null, new[] { FirstName, MiddleName, LastName, Title });
        }
        #endregion

        #region RENBEDOR Data to UI

        /// <summary>
        /// Fills corporation name, head office, mailing address and directors, in that order. The
        /// filing person is not read back. Each Fill method writes into sub-objects that the new
        /// JCESCInitialReturn already holds, so those must exist after construction.
        /// </summary>
        public static JCESCInitialReturn ConvertRENBEDORDataToNoticeOfChange(RENBEDORData data, Context context)
        {
            JCESCInitialReturn temp = new JCESCInitialReturn(context, false, true);
            FillCorporationName(data, temp.CorporationName, context);
            FillHeadOfficeAddress(data, temp.RegisteredOfficeAddress);
            FillMailingAddress(data, temp.MailingAddress);
            FillDirectorOfficers(data, temp.DirectorOfficers, context);
            return temp;
        }
        private static void FillCorporationName(RENBEDORData data, JCESCIRCorporationName IRName, Context context)
        {
            // FirstOrDefault takes the first group with this name. When there is none, the name
            // object keeps its constructed values.
            RENBEDORGroup CorporationName = data.groups.FirstOrDefault(x => x.name == c_CorporationName);
            if (CorporationName != null)
            {
                // ToDictionary throws if two values in the group share a name.
                var dict = CorporationName.values.ToDictionary(g => g.name, g => g.value);
                IRName.CorporationName = Utils.GetFieldValue(dict, c_CorporationName);
                IRName.CorporationNumber = Utils.GetFieldValue(dict, c_CorpNo);
                // The date is parsed twice, first as a check and then for its value. A missing or
                // unparsable date sets default(DateTime), which formats as 01/01/0001.
                if (Utils.GetDateTimeFieldValue(dict, c_DateInco, c_EffectiveFilingDateFormat, provider) != null)
                    IRName.DateOfIncorporation = Utils.GetDateTimeFieldValue(dict, c_DateInco, c_EffectiveFilingDateFormat, provider).Value;
                else
                    IRName.DateOfIncorporation = new System.DateTime();

                var sh = Utils.GetFieldValue(dict, c_Share);
                // Only sets IsNonProfitCie to true. Any share value other than "N" leaves it as
                // constructed.
                if (sh == c_NonProfitCieShareLetter)
                    IRName.IsNonProfitCie = true;

                var statusCode = Utils.GetFieldValue(dict, c_CorpoStatus);
                // The status code is matched against the Code of each available status. With no
                // match, SelectedCorpoStatus keeps its current value.
                var status = IRName.CorporationStatusAvailable.FirstOrDefault(x => x.Code == statusCode);
                if (status != null)
                    IRName.SelectedCorpoStatus = status;

                var LangCode = Utils.GetFieldValue(dict, c_LanguageCode);
                // IsEnglish is only ever set to true, and only when Language Code is exactly "E".
                if (LangCode == "E")
                    IRName.IsEnglish = true;

            }

        }

        private static void FillHeadOfficeAddress(RENBEDORData data, JCESCRegisteredAddress RegAddress)
        {
            RENBEDORGroup HOAddress = data.groups.FirstOrDefault(x => x.name == c_HOAddress);
            if (HOAddress != null)
            {
                // A fresh address replaces whatever the registered address held, but only when the
                // head office group exists.
                RegAddress.Address = new JCESCIncoAddress();
                var dict = HOAddress.values.ToDictionary(g => g.name, g => g.value);
                RegAddress.Address.StreetName = Utils.GetFieldValue(dict, c_StreetName);
                RegAddress.Address.StreetNumber = Utils.GetFieldValue(dict, c_StreetNumber);
                RegAddress.Address.City = Utils.GetFieldValue(dict, c_City);
                RegAddress.Address.PostalCode = Utils.GetFieldValue(dict, c_PostalCode);
                RegAddress.Address.Province = Utils.GetFieldValue(dict, c_ProvinceCode);
                RegAddress.Address.Country = Utils.GetFieldValue(dict, c_CountryCode);
            }
        }

        private static void FillMailingAddress(RENBEDORData data, JCESCIRMailingAddress MailAddress)
        {
            RENBEDORGroup HOAddress = data.groups.FirstOrDefault(x => x.name == c_MailingAdd);
            if (HOAddress != null)
            {
                // The address is always replaced when the mailing group exists, even if the choice
                // read below is not AddressAsSpecified. In that case, its fields come from
                // whatever keys the group holds.
                MailAddress.Address = new JCESCIncoAddress();
                var dict = HOAddress.values.ToDictionary(g => g.name, g => g.value);
                MailAddress.Address.StreetName = Utils.GetFieldValue(dict, c_StreetName);
                MailAddress.Address.StreetNumber = Utils.GetFieldValue(dict, c_StreetNumber);
                MailAddress.Address.City = Utils.GetFieldValue(dict, c_City);
                MailAddress.Address.PostalCode = Utils.GetFieldValue(dict, c_PostalCode);
                MailAddress.Address.Province = Utils.GetFieldValue(dict, c_ProvinceCode);
                MailAddress.Address.Country = Utils.GetFieldValue(dict, c_CountryCode);
                var val = Utils.GetFieldValue(dict, c_MailingChoice);
                // Maps the stored string back to the enum. A missing value or any other string
                // falls to NotApplicable; for example, "Same As Registered Office" gives
                // SameAsRegisteredOffice.
                if (val == c_AddressAsSpecified)
                    MailAddress.MailingChoice = ESCIRMailingChoice.AddressAsSpecified;
                else if (val == c_SameAsRegisteredOffice)
                    MailAddress.MailingChoice = ESCIRMailingChoice.SameAsRegisteredOffice;
                else
                    MailAddress.MailingChoice = ESCIRMailingChoice.NotApplicable;
            }
        }

        private static void FillDirectorOfficers(RENBEDORData data, System.Collections.ObjectModel.ObservableCollection<JCESCIRDirectorOfficer> directors, Context context)
        {
            // Where keeps every matching group in data order, so each match becomes one director.
            var DOs = data.groups.Where(x => x.name == c_AdministatorInfos);
            if (DOs.Any())
            {
                foreach (var director in DOs)
                {
                    // As in the other Fill methods, a duplicate field name within one group makes
                    // ToDictionary throw.
                    var dict = director.values.ToDictionary(g => g.name, g => g.value);
                    JCESCIRDirectorOfficer d = new JCESCIRDirectorOfficer(context);
                    d.FirstName = Utils.GetFieldValue(dict, c_FirstName);
                    d.MiddleName = Utils.GetFieldValue(dict, c_MiddleName);
                    d.LastName = Utils.GetFieldValue(dict, c_LastName);
                    var val = Utils.GetFieldValue(dict, c_CDNRes);
                    // Canadian residency is only set to true, for "Y". Any other value leaves the
                    // constructed default.
                    if (val == c_Yes)
                        d.ISCanadianResidency = true;
                    // Every director gets a new address, even when no address keys are present.
                    // Province and country are read from the plain keys here, not from the code
                    // keys used for the office addresses.
                    d.Address = new JCESCIncoAddress();
                    d.Address.StreetName = Utils.GetFieldValue(dict, c_StreetName);
                    d.Address.StreetNumber = Utils.GetFieldValue(dict, c_StreetNumber);
                    d.Address.City = Utils.GetFieldValue(dict, c_City);
                    d.Address.Country = Utils.GetFieldValue(dict, c_Country);
                    d.Address.PostalCode = Utils.GetFieldValue(dict, c_PostalCode);
                    d.Address.Province = Utils.GetFieldValue(dict, c_Province);

                    // Only director start and cease dates are read. President, secretary,
                    // treasurer and other dates, and the other title, keep their constructed
                    // values.
                    var ds = Utils.GetDateTimeFieldValue(dict, c_DirectorStartDate, c_EffectiveFilingDateFormat, provider);
                    if (ds != null)
                        d.DirectorStartDate = ds;
                    var de = Utils.GetDateTimeFieldValue(dict, c_DirectorCeaseDate, c_EffectiveFilingDateFormat, provider);
                    if (de != null)
                        d.DirectorCeaseDate = de;

                    // Directors are appended to the caller's collection, which is not cleared
                    // first.
                    directors.Add(d);
                }
            }
        }
        #endregion
    }
}
