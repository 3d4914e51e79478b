/*
 * Turns the first registry result entry into a flat corporation profile. The constructor passes
 * that entry to ParseCorporation, which keeps only the values whose names appear in fieldList and
 * builds a name-to-value dictionary from them. Scalar properties are then read from the dictionary
 * through the Utils helpers; dates are parsed as MM/dd/yyyy under en-US. Finally the entry's
 * groups named Officers, Directors and Shareholders are filtered and handed to
 * JCESCCOVRProfileMapper, which builds the people lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.RENBEDOR.Mapper;
namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Holds one corporation profile report from the registry, read from the first RENBEDORData entry;
    /// scalar fields come from its name/value list and people lists from its named groups.
    /// </summary>
    public class JCESCCOVRProfile
    {
        /// <summary>
        /// Registry field names, matched exactly and case-sensitively against RENBEDORValue.name; a
        /// label that differs in any character is dropped by the fieldList filter.
        /// </summary>
        const string c_Status = "Status";
        const string c_TransactionID = "Transaction ID";
        const string c_RequestDate = "Request Date";
        const string c_ReportDate = "Report Date";
        const string c_BusinessLegalName = "Business Legal Name";
        const string c_RegistrationIncoNum = "Registration / Incorporation Number";
        const string c_CRABusinessNum = "CRA Business Number";
        const string c_HomeJurisdiction = "Home Jurisdiction";
        const string c_RegistrationIncorporationDate = "Registration / Incorporation Date";
        const string c_Type = "Type";
        const string c_RegistryType = "Registry Type";
        const string c_EntityStatus = "Entity Status";
        const string c_MailingAddress = "Mailing Address";
        const string c_NewlyRegistered_Incorporated = "Newly Registred / Incorporated";
        const string c_Officers = "Officers";
        const string c_OfficerName = "Name";
        const string c_OfficerPosition = "Position";
        const string c_OfficerAddress = "Address";
        const string c_Directors = "Directors";
        const string c_DirectorName = "Name";
        const string c_DirectorPosition = "Position";
        const string c_DirectorAddress = "Address";
        const string c_ShareHolders = "Shareholders";
        const string c_ShareHolderName = "Name";
        const string c_ShareHolderPosition = "Additional Information";
        /// <summary>
        /// Every date field must use this exact pattern, so 03/07/2021 is read as March 7 under the
        /// en-US provider below.
        /// </summary>
        const string c_DateFormat = "MM/dd/yyyy";
        const string c_CultureInfoProvider = "en-US";
        System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo(c_CultureInfoProvider);
        /// <summary>
        /// Whitelist for the value filter in ParseCorporation; a name missing from it never reaches
        /// the dictionary, even if a property would read it.
        /// </summary>
        string[] fieldList = new string[] {
            c_Status,
            c_TransactionID,
            c_RequestDate,
            c_ReportDate,
            c_BusinessLegalName,
            c_RegistrationIncoNum,
            c_CRABusinessNum,
            c_HomeJurisdiction,
            c_RegistrationIncorporationDate,
            c_Type,
            c_RegistryType,
            c_EntityStatus,
            c_MailingAddress,
            c_NewlyRegistered_Incorporated
        };
        /// <summary>
        /// Parameterless constructor; every property keeps its default, so the lists stay null and
        /// the dates stay null.
        /// </summary>
        public JCESCCOVRProfile() { }
        /// <summary>
        /// Only datas[0] is read; an empty array throws IndexOutOfRangeException, and a null array
        /// throws NullReferenceException.
        /// </summary>
        public JCESCCOVRProfile(RENBEDORData[] datas)
        {
            //look for the corporation.  Ignore other values in the list
            ParseCorporation(datas[0]);
        }
        /// <summary>
        /// Builds a dictionary of the whitelisted values, fills the scalar properties from it, then
        /// fills the people lists from the entry's groups.
        /// </summary>
        private void ParseCorporation(RENBEDORData datas)
        {
            //parse the value list
            System.Collections.Generic.Dictionary<string, string> nameValue =
                                            (from RENBEDORValue obj in datas.values
                                             where fieldList.Contains(obj.name)
                                             select new
                                             {
                                                 // ToDictionary throws ArgumentException if the entry
                                                 // repeats a whitelisted name, so each such name may
                                                 // appear once at most.
                                                 name = obj.name,
                                                 value = obj.value
                                             })
                                             .ToDictionary(g => g.name, g => g.value);
            // parse request date
            RequestDate = Utils.GetDateTimeFieldValue(nameValue, c_RequestDate, c_DateFormat, provider);
            // parse report date
            ReportDate = Utils.GetDateTimeFieldValue(nameValue, c_ReportDate, c_DateFormat, provider);
            // parse registration / incorporation date
            RegistrationIncorporationDate = Utils.GetDateTimeFieldValue(nameValue, c_RegistrationIncorporationDate, c_DateFormat, provider);
            // Plain string fields are copied through Utils.GetFieldValue by key; how a missing key
            // is handled is up to that helper.
            RegistrationIncorporationNumber = Utils.GetFieldValue(nameValue, c_RegistrationIncoNum);
            BusinessLegalName = Utils.GetFieldValue(nameValue, c_BusinessLegalName);
            CRABusinessNumber = Utils.GetFieldValue(nameValue, c_CRABusinessNum);
            HomeJurisdiction = Utils.GetFieldValue(nameValue, c_HomeJurisdiction);
            Type = Utils.GetFieldValue(nameValue, c_Type);
            RegistryType = Utils.GetFieldValue(nameValue, c_RegistryType);
            EntityStatus = Utils.GetFieldValue(nameValue, c_EntityStatus);
            MailingAddress = Utils.GetFieldValue(nameValue, c_MailingAddress);
            // The newly registered flag is turned into a bool by Utils.GetBooleanFieldValue rather
            // than kept as text.
            NewlyRegisteredIncorporated = Utils.GetBooleanFieldValue(nameValue, c_NewlyRegistered_Incorporated);

            // The three group parsers run after the scalar fields and read only datas.groups, so
            // their order among themselves does not change the result.
            ParseOfficers(ref datas);
            ParseDirectors(ref datas);
            ParseShareholders(ref datas);

        }
        public DateTime? RequestDate
        {
            get;
            set;
        }
        public DateTime? ReportDate
        {
            get;
            set;
        }
        public string BusinessLegalName
        {
            get;
            set;
        }
        public string RegistrationIncorporationNumber
        {
            get;
            set;
        }
        public DateTime? RegistrationIncorporationDate
        {
            get;
            set;
        }
        public string CRABusinessNumber
        {
            get;
            set;
        }
        public string HomeJurisdiction
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
        public string RegistryType
        {
            get;
            set;
        }
        public string EntityStatus
        {
            get;
            set;
        }
        public string MailingAddress
        {
            get;
            set;
        }
        public bool NewlyRegisteredIncorporated
        {
            get;
            set;
        }
        public List<JCESCCCOVRRegistrantInformation> RegistrantInformation
        {
            get;
            set;
        }
        public List<JCESCCCOVRShareholders> Shareholders
        {
            get;
            set;
        }
        public List<JCESCCOVRDirector> Officers
        {
            get;
            set;
        }
        public List<JCESCCOVRDirector> Directors
        {
            get;
            set;
        }
        /// <summary>
        /// Selects every group named Officers and maps them to JCESCCOVRDirector items, the same
        /// type Directors uses. Officers stays null when the entry has no groups.
        /// </summary>
        private void ParseOfficers(ref RENBEDORData datas)
        {
            // parse officers
            if (datas.groups != null)
            {
                var oList = (from OBVATO.RENBEDOR.RENBEDORSoap.RENBEDORGroup grp in datas.groups
                             where grp.name == c_Officers
                             select grp).ToList();
                List<JCESCCOVRDirector> officerList = null;
                // The mapper returns the list through its out parameter; whatever it sets,
                // including null, is stored as is.
                JCESCCOVRProfileMapper.MapDirectors(oList, out officerList);
                Officers = officerList;
            }
        }
        /// <summary>
        /// Same pattern as ParseOfficers, but keeps groups named Directors; Directors stays null
        /// when groups is null.
        /// </summary>
        private void ParseDirectors(ref RENBEDORData datas)
        {
            // parse directors
            if (datas.groups != null)
            {
                var dList = (from OBVATO.RENBEDOR.RENBEDORSoap.RENBEDORGroup grp in datas.groups
                             where grp.name == c_Directors
                             select grp).ToList();
                List<JCESCCOVRDirector> directorList = null;
                JCESCCOVRProfileMapper.MapDirectors(dList, out directorList);
                Directors = directorList;
            }
        }
        /// <summary>
        /// Keeps groups named Shareholders and maps them with MapShareHolders; Shareholders stays
        /// null when groups is null.
        /// </summary>
        private void ParseShareholders(ref RENBEDORData datas)
        {
            // parse shareholders
            if (datas.groups != null)
            {
                var dList = (from OBVATO.RENBEDOR.RENBEDORSoap.RENBEDORGroup grp in datas.groups
                             where grp.name == c_ShareHolders
                             select grp).ToList();
                List<JCESCCCOVRShareholders> shareholderList = null;
                JCESCCOVRProfileMapper.MapShareHolders(dList, out shareholderList);
                Shareholders = shareholderList;
            }
        }

    }
}
