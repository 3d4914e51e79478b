/*
 * Turns an array of RENBEDORValue name/value pairs into one flat pre-search record holding a name,
 * number, jurisdiction, three nullable dates, type, status and extra text. Both data constructors
 * go through AssignData, which picks one of two mappings. If any entry is named "Name", the
 * nationwide path reads the fields from a dictionary keyed by entry name. Otherwise the pairs are
 * handed to JCECIPreSearchResult and its properties are copied across. Only the RENBEDORData
 * constructor keeps the source object in Data.
 */
using System;
using System.Linq;
using System.Globalization;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    public class JCESCPreSearchResult
    {
        private const string c_Name = "Name";
        private const string c_Number = "Number";
        private const string c_JurisdictionName = "Jurisdiction Name";
        private const string c_RegistrationDate = "Registration Date";
        private const string c_FormDate = "Form Date";
        private const string c_StatusDate = "Status Date";
        private const string c_AdditionalInformation = "Additional Information";
        private const string c_Type = "Type";
        private const string c_Status = "Status";
        /// <summary>
        /// Pattern used with the en-US culture when reading the three date fields; a value such as
        /// 3/7/21 02:15 PM fits it.
        /// </summary>
        private const string c_DateFormat = "%M/%d/yy hh:mm tt";
        private const string c_CultureInfoProvider = "en-US";

        //RENBEDORData fields to use in result presearch object
        private string[] fieldList = new[] { c_Name, c_Number, c_JurisdictionName, c_RegistrationDate, c_FormDate, c_StatusDate, c_AdditionalInformation, c_Type, c_Status };

        private string name;
        private string number;
        private string jurisdictionName;
        private DateTime? registrationDate = null;
        private DateTime? formDate;
        private DateTime? statusDate;
        private string additionalInformation;
        private string type;
        private string status;

        public JCESCPreSearchResult()
        {
        }

        /// <summary>
        /// Data is assigned only after AssignData returns, so a mapping failure throws before any
        /// object exists; a null argument throws as soon as its values are read.
        /// </summary>
        public JCESCPreSearchResult(RENBEDORData RENBEDORData)
        {
            AssignData(RENBEDORData.values);
            Data = RENBEDORData;
        }

        /// <summary>
        /// Data stays null when the object is built this way.
        /// </summary>
        public JCESCPreSearchResult(RENBEDORValue[] values)
        {
            AssignData(values);
        }

        private void AssignData(RENBEDORValue[] values)
        {
            // The Select keeps the element count, so this is true exactly when at least one entry
            // is named "Name". An empty array takes the ECI path.
            bool isNationWide = values.Where(obj => obj.name == c_Name).Select(obj => obj.name == c_Name).Any();
            if (isNationWide)
            {
                CreateNationwidePresearchResult(values);
            }
            else
            {
                CreateFromECIPresearchResult(values);
            }
        }

        public RENBEDORData Data { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        public string Number
        {
            get { return number; }
            set { number = value; }
        }

        public string JurisdictionName
        {
            get { return jurisdictionName; }
            set { jurisdictionName = value; }
        }

        public DateTime? RegistrationDate
        {
            get
            {
                return registrationDate;
            }
            set
            {
                registrationDate = value;
            }
        }

        public DateTime? FormDate
        {
            get { return formDate; }
            set { formDate = value; }
        }

        public DateTime? StatusDate
        {
            get { return statusDate; }
            set { statusDate = value; }
        }

        public string AdditionalInformation
        {
            get { return additionalInformation; }
            set { additionalInformation = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        private void CreateNationwidePresearchResult(RENBEDORValue[] values)
        {
            // Used for every date parse below, so AM/PM designators and month/day order follow
            // en-US rules regardless of the machine's culture.
            var cultureInfo = new CultureInfo(c_CultureInfoProvider);

            //we need only fields in fieldList
            var RENBEDORDataDictionary = values.Where(obj => (fieldList.Contains(obj.name))).Select(obj => new { obj.name, obj.value }).ToDictionary(g => g.name, g => g.value);

            // Entries whose names are not in fieldList are dropped before the dictionary is built.
            // Two entries with the same listed name make ToDictionary throw an ArgumentException,
            // so such input fails before any property is set.
            Name = Utils.GetFieldValue(RENBEDORDataDictionary, c_Name);

            var number = Utils.GetFieldValue(RENBEDORDataDictionary, c_Number);
            Number = number;
            JurisdictionName = Utils.GetFieldValue(RENBEDORDataDictionary, c_JurisdictionName);
            // All three dates share one pattern and culture, so a format change in the source data
            // must be made in one place only.
            RegistrationDate = Utils.GetDateTimeFieldValue(RENBEDORDataDictionary, c_RegistrationDate, c_DateFormat, cultureInfo);
            FormDate = Utils.GetDateTimeFieldValue(RENBEDORDataDictionary, c_FormDate, c_DateFormat, cultureInfo);
            StatusDate = Utils.GetDateTimeFieldValue(RENBEDORDataDictionary, c_StatusDate, c_DateFormat, cultureInfo);
            AdditionalInformation = Utils.GetFieldValue(RENBEDORDataDictionary, c_AdditionalInformation);
            Type = Utils.GetFieldValue(RENBEDORDataDictionary, c_Type);
            Status = Utils.GetFieldValue(RENBEDORDataDictionary, c_Status);
        }

        /// <summary>
        /// This method is public, so it can also remap an existing instance. FormDate and
        /// StatusDate are never assigned here, so they keep their prior values, which are null on a
        /// newly built object.
        /// </summary>
        public void CreateFromECIPresearchResult(RENBEDORValue[] values)
        {
            var jcECIPreResult = new JCECIPreSearchResult(values);

            Name = jcECIPreResult.CorporationName;
            Number = jcECIPreResult.CorporationNumber.ToString();
            // IncorporationDate is the only date this path supplies, and it fills
            // RegistrationDate.
            RegistrationDate = jcECIPreResult.IncorporationDate;
            Status = jcECIPreResult.Status;
            Type = jcECIPreResult.Type;
            JurisdictionName = jcECIPreResult.Jurisdiction;
            AdditionalInformation = jcECIPreResult.Other;
        }
    }
}
