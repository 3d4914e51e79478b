/*
 * Builds the RENBEDORData request for an Ontario incorporation filing from a
 * JCESCOntarioIncorporation and a client reference. Convert calls one private converter per block,
 * and each converter turns part of the input into a RENBEDORGroup of labelled RENBEDORValue
 * entries. Convert appends the groups to a list in a fixed order and then wraps them together with
 * three top-level values. Repeating blocks (individual directors and corporate incorporators) get
 * one group per item, numbered by a counter that starts at 1. Several blocks choose between a
 * "NoOwnText" flag of "T" and an "EnterOwnText" value that carries free text.
 */
using OBVATO.RENBEDOR.RENBEDORSoap;
using System;
using System.Collections.Generic;

namespace OBVATO.RENBEDOR.Mapper
{
    public static class JCESCOntarioArticlesIncorporationMapper
    {
        /// <summary>
        /// With the invariant culture, this pattern gives a two-digit month, a two-digit day and a
        /// four-digit year separated by slashes, whatever the server's locale.
        /// </summary>
        public const string c_EffectiveFilingDateFormat = "MM/dd/yyyy";

        /// <summary>
        /// Each input section the converters read directly must be non-null, and
        /// IndividualDirectorIncorporators and CorporateIncorporator must be non-null for the
        /// foreach loops. SecondNUANSReservation is also read directly, so it too must be present
        /// even when no second reservation exists.
        /// </summary>
        public static RENBEDORData Convert(JCESCOntarioIncorporation Original, string ClientRef)
        {
            RENBEDORValue lo_ClientRef   = Utils.RENBEDORValue(1, "Client Reference", ClientRef);
            // Cost Center is always sent as "Regular" and Comments as an empty value; only the
            // client reference comes from the caller.
            RENBEDORValue lo_CostCenter  = Utils.RENBEDORValue(1, "Cost Center", "Regular");
            RENBEDORValue lo_Comments    = Utils.RENBEDORValue(1, "Comments", "");
             
            var laf_Groups = new List<RENBEDORGroup>();

            //Cover Letter Block
            RENBEDORGroup lo_CoverLetter = ConvertCoverLetter(Original.CoverLetter);
            laf_Groups.Add(lo_CoverLetter);

            //Effective Filing Date Block
            RENBEDORGroup lo_FilingDate = ConvertFilingDate(Original.EffectiveFilingDate);
            laf_Groups.Add(lo_FilingDate);

            //Coporation Name Block
            RENBEDORGroup lo_CorporationName = ConvertCorporationName(Original.CorporationName);
            laf_Groups.Add(lo_CorporationName);

            //Coporation Information Block
            RENBEDORGroup lo_CorporationInfo = ConvertCorporationInformation(Original.CorporationInformation);
            laf_Groups.Add(lo_CorporationInfo);

            //NUANS Reservation Block
            RENBEDORGroup lo_FirstNUANS = ConvertFirstNUANS(Original.FirstNUANSReservation);
            laf_Groups.Add(lo_FirstNUANS);

            //Second NUANS Block
            RENBEDORGroup lo_SecondNUANS = ConvertSecondNUANS(Original.SecondNUANSReservation);
            // ConvertSecondNUANS returns null when there is no positive second reservation number,
            // and in that case the block is left out of the request entirely.
            if (lo_SecondNUANS != null)
                laf_Groups.Add(lo_SecondNUANS);

            //Registered Office Address Block
            RENBEDORGroup lo_RegisteredOffice = ConvertRegisteredOfficeAddress(Original.RegisteredOfficeAddress);
            laf_Groups.Add(lo_RegisteredOffice);

            //Directors & Incorpoators Block
            int li_Instance = 1;
            foreach (var loi_Dir in Original.IndividualDirectorIncorporators)
            {
                laf_Groups.Add(ConvertDirectorIncorporator(loi_Dir, li_Instance));
                li_Instance++;
            }

            //Corporate Incorporator Block
            li_Instance = 1;
            foreach(var loi_Incorporator in Original.CorporateIncorporator)
            {
                laf_Groups.Add(ConvertCorporateIncorporator(loi_Incorporator, li_Instance));
                li_Instance++;
            }

            //Share Restrictions
            RENBEDORGroup lo_Restrictions = ConvertRestrictionsGroup(Original.Restrictions);
            laf_Groups.Add(lo_Restrictions);

            //Share Classes
            RENBEDORGroup lo_Classes = ConvertShareClassesGroup(Original.ShareClasses);
            laf_Groups.Add(lo_Classes);

            //Share Provisions
            RENBEDORGroup lo_ShareProvisions = ConvertShareProvisionsGroup(Original.ShareProvisions);
            laf_Groups.Add(lo_ShareProvisions);

            //Share Transfers
            RENBEDORGroup lo_ShareTransfers = ConvertShareTransferGroup(Original.ShareTransfer);
            laf_Groups.Add(lo_ShareTransfers);

            //Other Provisions
            laf_Groups.Add(ConvertOtherProvisions());

            //Terms & Conditions
            RENBEDORGroup lo_TermsConditions = ConvertTermsConditionsGroup(Original.TermsConditions);
            laf_Groups.Add(lo_TermsConditions);
            

            // Groups are passed in the order they were added to the list, followed by the three
            // top-level values built at the start.
            var lo_TransactionData = Utils.RENBEDORData(laf_Groups.ToArray(), new RENBEDORValue[] { 
                lo_ClientRef, 
                lo_CostCenter,
                lo_Comments });

            return lo_TransactionData;
        }

        /// <summary>
        /// Maps the cover letter contact to the "Contact Person" group. DefaultCL and its Address
        /// must be non-null, and the phone number goes through Utils.ConvertToRENBEDORPhoneNumber
        /// rather than being passed as-is.
        /// </summary>
        static RENBEDORGroup ConvertCoverLetter(JCESCCoverLetter DefaultCL)
        {
            RENBEDORValue lo_Fname           = Utils.RENBEDORValue(1, "First Name", DefaultCL.FirstName);
            RENBEDORValue lo_Lname           = Utils.RENBEDORValue(1, "Last Name", DefaultCL.LastName);
            RENBEDORValue lo_StreetNumber    = Utils.RENBEDORValue(1, "Street Number", DefaultCL.Address.StreetNumber);
            RENBEDORValue lo_StreetName      = Utils.RENBEDORValue(1, "Street Name", DefaultCL.Address.StreetName);
            RENBEDORValue lo_SuiteNumber     = Utils.RENBEDORValue(1, "Suite Number", DefaultCL.Address.SuiteNumber);
            RENBEDORValue lo_Additional      = Utils.RENBEDORValue(1, "Additional Information", DefaultCL.Address.AdditionalInformation);
            RENBEDORValue lo_City            = Utils.RENBEDORValue(1, "City", DefaultCL.Address.City);
            RENBEDORValue lo_Province        = Utils.RENBEDORValue(1, "Province", DefaultCL.Address.ProvinceCode);
            RENBEDORValue lo_PostalCode      = Utils.RENBEDORValue(1, "Postal Code", DefaultCL.Address.PostalCode);
            RENBEDORValue lo_Country         = Utils.RENBEDORValue(1, "Country", DefaultCL.Address.CountryCode);
            RENBEDORValue lo_PhoneNumber     = Utils.RENBEDORValue(1, "Phone Number", Utils.ConvertToRENBEDORPhoneNumber(DefaultCL.Address.PhoneNumber));

            return Utils.RENBEDORGroup(1, "Contact Person", null, new RENBEDORValue[] { lo_Fname, lo_Lname, lo_StreetNumber, lo_StreetName, lo_Additional, lo_City, lo_Province, lo_PostalCode, lo_Country, lo_PhoneNumber });
        }

        static RENBEDORGroup ConvertFilingDate(DateTime? FilingDate)
        {
            RENBEDORValue lo_Date = null;
            // FilingDate.Value throws InvalidOperationException when the nullable date has no
            // value, so a date is required. The comparison uses local time and ignores the time of
            // day, so any moment on today's date sends "Date Today" with "T".
            if (FilingDate.Value.Date == DateTime.Now.Date)
                lo_Date = Utils.RENBEDORValue(1, "Date Today", "T");
            else
            {
                // Any other date is formatted with c_EffectiveFilingDateFormat. For example, the
                // fifth day of the third month becomes "03/05" followed by a slash and the
                // four-digit year, and is sent as "Date Future".
                string FD = FilingDate.Value.Date.ToString(c_EffectiveFilingDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                if(FD != null)
                    lo_Date = Utils.RENBEDORValue(1, "Date Future", FD);
                else
                    lo_Date = Utils.RENBEDORValue(1, "Date Today", "T");
            }
            return  Utils.RENBEDORGroup(1, "Effective Filing Date", null, new RENBEDORValue[] { lo_Date });
            
        }

        static RENBEDORGroup ConvertCorporationName(JCESCCorporationName Name)
        {
            // A numbered corporation sends only the English name, under the "Ontario Numbered
            // Corporation" label, and has no Bilingual flag.
            if (Name.IsOntarioNumberedCorporation)
            {
                RENBEDORValue lo_OntarioNumbered = Utils.RENBEDORValue(1, "Ontario Numbered Corporation", Name.CorporationNameEnglish);
                return Utils.RENBEDORGroup(1, "Corporation Name", null, new RENBEDORValue[] { lo_OntarioNumbered });
            }
            else
            {
                RENBEDORValue lo_CorpName = null;
                // In the bilingual case the two names are joined with a slash: an English name "A"
                // and a French name "B" are sent as "A/B".
                if (Name.Bilingual)
                    lo_CorpName = Utils.RENBEDORValue(1, "Corporation Name", Name.CorporationNameEnglish + "/" + Name.CorporationNameFrench);
                else
                    lo_CorpName = Utils.RENBEDORValue(1, "Corporation Name", Name.CorporationNameEnglish);

                RENBEDORValue lo_Is_Bilingual = null;
                if (Name.Bilingual)
                    lo_Is_Bilingual = Utils.RENBEDORValue(1, "Bilingual", "T");
                else
                    lo_Is_Bilingual = Utils.RENBEDORValue(1, "Bilingual", "F");

                // The flag goes in the group ahead of the name, so the group's value order is
                // Bilingual and then Corporation Name.
                return Utils.RENBEDORGroup(1, "Corporation Name", null, new RENBEDORValue[] { lo_Is_Bilingual, lo_CorpName });
            }
        }

        static RENBEDORGroup ConvertFirstNUANS(JCESCNUANSReport NUANS)
        {
            // The first reservation is always sent. The number is converted with ToString whatever
            // its value, so a zero number is sent as "0".
            RENBEDORValue lo_Reference = Utils.RENBEDORValue(1, "NUANS Reservation #", NUANS.NUANSNumber.ToString());
            return Utils.RENBEDORGroup(1, "Nuans Search Report Details - 1", null, new RENBEDORValue[] { lo_Reference });
        }

        static RENBEDORGroup ConvertSecondNUANS(JCESCNUANSReport NUANS)
        {
            // Only a number greater than zero produces a group. A zero or negative number returns
            // null, which Convert treats as having no second reservation.
            if(NUANS.NUANSNumber > 0)
            {
                RENBEDORValue lo_Reference = Utils.RENBEDORValue(1, "NUANS Reservation # - FR", NUANS.NUANSNumber.ToString());
                return Utils.RENBEDORGroup(1, "Nuans Search Report Details - 2", null, new RENBEDORValue[] { lo_Reference });
            }
            return null;
        }

        static RENBEDORGroup ConvertCorporationInformation(JCESCCorporationInfo CorpoInfo)
        {
            RENBEDORValue lo_Language = Utils.RENBEDORValue(1, "Language", CorpoInfo.Language);
            return Utils.RENBEDORGroup(1, "Corporation Information", null, new RENBEDORValue[] { lo_Language });
        }

        static RENBEDORGroup ConvertRegisteredOfficeAddress(JCESCRegisteredAddress Addresse)
        {
            RENBEDORValue lo_CareOf          = Utils.RENBEDORValue(1, "Attention/Care of", Addresse.CareOf);
            RENBEDORValue lo_StreetNumber    = Utils.RENBEDORValue(1, "Street Number", Addresse.Address.StreetNumber);
            RENBEDORValue lo_SuiteNumber     = Utils.RENBEDORValue(1, "Suite Number", Addresse.Address.SuiteNumber);
            RENBEDORValue lo_StreetName      = Utils.RENBEDORValue(1, "Street Name", Addresse.Address.StreetName);
            RENBEDORValue lo_Additional      = Utils.RENBEDORValue(1, "Additional Information", Addresse.Address.AdditionalInformation);
            RENBEDORValue lo_City            = Utils.RENBEDORValue(1, "City", Addresse.Address.City);
            RENBEDORValue lo_Province        = Utils.RENBEDORValue(1, "Province", Addresse.Address.ProvinceCode);
            RENBEDORValue lo_PostalCode      = Utils.RENBEDORValue(1, "Postal Code", Addresse.Address.PostalCode);
            RENBEDORValue lo_Country         = Utils.RENBEDORValue(1, "Country", Addresse.Address.CountryCode);

            // Values are listed in this array's order, with Attention/Care of first and Suite
            // Number placed before Street Name.
            return Utils.RENBEDORGroup(1, "Registered Office Address", null, new RENBEDORValue[] { lo_CareOf, 
                lo_StreetNumber, lo_SuiteNumber, lo_StreetName, lo_Additional, lo_City, lo_Province, lo_PostalCode, lo_Country});
        }

        static RENBEDORGroup ConvertDirectorIncorporator(JCESCDirector Director, int Instance)
        {
            // DirectorIncorporator and CDNResidence are passed through unchanged, so they must
            // already be in the form the service expects for these fields.
            RENBEDORValue lo_IsDirector      = Utils.RENBEDORValue(1, "Dir/Incorp", Director.DirectorIncorporator);
            RENBEDORValue lo_IsCDNResident   = Utils.RENBEDORValue(1, "Canadian Resident", Director.CDNResidence);
            RENBEDORValue lo_FirstName       = Utils.RENBEDORValue(1, "First Name", Director.FirstName);
            RENBEDORValue lo_MiddleName      = Utils.RENBEDORValue(1, "Middle Name", Director.MiddleName);
            RENBEDORValue lo_LastName        = Utils.RENBEDORValue(1, "Last Name", Director.LastName);
            RENBEDORValue lo_StreetNumber    = Utils.RENBEDORValue(1, "Street Number", Director.Address.StreetNumber);
            RENBEDORValue lo_StreetName      = Utils.RENBEDORValue(1, "Street Name", Director.Address.StreetName);
            RENBEDORValue lo_SuiteNumber     = Utils.RENBEDORValue(1, "Suite Number", Director.Address.SuiteNumber);
            RENBEDORValue lo_Additional      = Utils.RENBEDORValue(1, "Additional Information", Director.Address.AdditionalInformation);
            RENBEDORValue lo_City            = Utils.RENBEDORValue(1, "City", Director.Address.City);
            RENBEDORValue lo_Province        = Utils.RENBEDORValue(1, "Province", Director.Address.ProvinceCode);
            RENBEDORValue lo_PostalCode      = Utils.RENBEDORValue(1, "Postal Code", Director.Address.PostalCode);
            RENBEDORValue lo_Country         = Utils.RENBEDORValue(1, "Country", Director.Address.CountryCode);

            // Only the group is numbered with Instance; every value inside it keeps instance 1.
            return Utils.RENBEDORGroup(Instance, "Individual Director(s) & Incorporators", null, new RENBEDORValue[] { lo_IsDirector,
                lo_IsCDNResident, lo_FirstName, lo_MiddleName, lo_LastName, lo_StreetNumber, lo_StreetName, lo_SuiteNumber,
                lo_Additional, lo_City, lo_Province, lo_PostalCode, lo_Country});
        }

        static RENBEDORGroup ConvertCorporateIncorporator(JCESCIncorporator Incorporator, int Instance)
        {
            RENBEDORValue lo_CorporateName   = Utils.RENBEDORValue(1, "Corporation Name", Incorporator.CorporateName);
            RENBEDORValue lo_Title           = Utils.RENBEDORValue(1, "Title", Incorporator.Title);
            RENBEDORValue lo_FirstName       = Utils.RENBEDORValue(1, "First Name", Incorporator.FirstName);
            RENBEDORValue lo_LastName        = Utils.RENBEDORValue(1, "Last Name", Incorporator.LastName);
            RENBEDORValue lo_StreetNumber    = Utils.RENBEDORValue(1, "Street Number", Incorporator.Address.StreetNumber);
            RENBEDORValue lo_StreetName      = Utils.RENBEDORValue(1, "Street Name", Incorporator.Address.StreetName);
            RENBEDORValue lo_SuiteNumber     = Utils.RENBEDORValue(1, "Suite Number", Incorporator.Address.SuiteNumber);
            RENBEDORValue lo_Additional      = Utils.RENBEDORValue(1, "Additional Information", Incorporator.Address.AdditionalInformation);
            RENBEDORValue lo_City            = Utils.RENBEDORValue(1, "City", Incorporator.Address.City);
            RENBEDORValue lo_Province        = Utils.RENBEDORValue(1, "Province", Incorporator.Address.ProvinceCode);
            RENBEDORValue lo_PostalCode      = Utils.RENBEDORValue(1, "Postal Code", Incorporator.Address.PostalCode);
            RENBEDORValue lo_Country         = Utils.RENBEDORValue(1, "Country", Incorporator.Address.CountryCode);

            // Like the director groups, each corporate incorporator group takes the caller's
            // counter as its instance number and keeps instance 1 on its values.
            return Utils.RENBEDORGroup(Instance, "Corporate Incorporator(s)", null, new RENBEDORValue[] { 
                lo_CorporateName, lo_Title, lo_FirstName, lo_LastName, lo_StreetNumber, lo_StreetName, lo_SuiteNumber,
                lo_Additional, lo_City, lo_Province, lo_PostalCode, lo_Country});
        }

        static RENBEDORGroup ConvertRestrictionsGroup(JCESCRestrictions restrictions)
        {
            RENBEDORValue lo_Text;
            // When None is set, only the flag "T" is sent and the Restrictions text is ignored.
            // Otherwise the text goes out as "EnterOwnText".
            if(restrictions.None)
                lo_Text = Utils.RENBEDORValue(1, "NoOwnText", "T");
            else
                lo_Text = Utils.RENBEDORValue(1, "EnterOwnText", restrictions.Restrictions);

            return Utils.RENBEDORGroup(1, "Restrictions", null, new RENBEDORValue[] { lo_Text });
        }

        static RENBEDORGroup ConvertShareClassesGroup(string classes)
        {
            // Share Classes has no opt-out: the text is always sent as "EnterOwnText", even when
            // it is null or empty.
            RENBEDORValue lo_Text = Utils.RENBEDORValue(1, "EnterOwnText", classes);
            return Utils.RENBEDORGroup(1, "Share Classes", null, new RENBEDORValue[] { lo_Text });
        }

        static RENBEDORGroup ConvertShareProvisionsGroup(JCESCShareCapital capital)
        {
            RENBEDORValue lo_Text;
            // NotApplicable works like None in the restrictions block: it sends the flag instead
            // of capital.Txt.
            if (capital.NotApplicable)
                lo_Text = Utils.RENBEDORValue(1, "NoOwnText", "T");
            else
                lo_Text = Utils.RENBEDORValue(1, "EnterOwnText", capital.Txt);
            return Utils.RENBEDORGroup(1, "Share Provisions", null, new RENBEDORValue[] { lo_Text });
        }

        static RENBEDORGroup ConvertShareTransferGroup(JCESCShareCapital transfer)
        {
            RENBEDORValue lo_Text;
            // Share transfer uses the same JCESCShareCapital shape and the same flag-or-text
            // choice as share provisions, but under the "Share Transfer" group name.
            if (transfer.NotApplicable)
                lo_Text = Utils.RENBEDORValue(1, "NoOwnText", "T");
            else
                lo_Text = Utils.RENBEDORValue(1, "EnterOwnText", transfer.Txt);
            return Utils.RENBEDORGroup(1, "Share Transfer", null, new RENBEDORValue[] { lo_Text });
        }

        static RENBEDORGroup ConvertTermsConditionsGroup(JCESCTermCondition Terms)
        {
            RENBEDORValue lo_FirstName   = Utils.RENBEDORValue(1, "First Name", Terms.FirstName);
            RENBEDORValue lo_LastName    = Utils.RENBEDORValue(1, "Last Name", Terms.LastName);
            // The acceptance value is a fixed sentence; only the first and last names come from
            // the input.
            RENBEDORValue lo_Accept      = Utils.RENBEDORValue(1, "accept", "Accept and proceed with filing.");
            return Utils.RENBEDORGroup(1, "Terms & Conditions", null, new RENBEDORValue[] { lo_FirstName, lo_LastName, lo_Accept });
        }

        static RENBEDORGroup ConvertOtherProvisions()
        {
            RENBEDORValue lo_Text;
            lo_Text = Utils.RENBEDORValue(1, "NoOwnText", "T");
            return Utils.RENBEDORGroup(1, "Other Provisions", null, new RENBEDORValue[] { lo_Text});
        }
    }
}
