/*
 * Reads a full corporation profile from the first registry data entry and can write it back out as
 * values and groups. ParseCorporation fills the scalar properties from a name-indexed dictionary
 * of the entry's values. It then hands the named groups for mailing address, administrators, name
 * history, amalgamating corporations and last document to JCESCOBNISCorporationMapper.
 * MapCorporationToRENBEDOR does the reverse for the scalars and most sections, appending to caller
 * lists and formatting dates with the same pattern and the culture held in provider.
 */
using OBVATO.RENBEDOR.Mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.RENBEDOR.Client;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Corporation profile read from one registry search result. Scalar fields come from the
    /// result's name/value pairs and the sections come from named groups. MapCorporationToRENBEDOR
    /// writes the profile back out in the same service shape.
    /// </summary>
    public class JCESCOBNISCorporation
    {
        private const string c_Subjurisdiction = "Subjurisdiction";
        private const string c_SearchDate = "Search Date";
        private const string c_CertificationDate = "Certification Date";
        private const string c_CorporationName = "Corporation Name";
        private const string c_CorporationNumber = "Corporation Number";
        private const string c_IncorporationDate = "Incorporation Date";
        private const string c_CorporationType = "Corporation Type";
        private const string c_Status = "Status";
        private const string c_EffectiveDate = "Effective Date";

        private const string c_MailingAddress = "Mailing Address";
        private const string c_Administrator = "Administrator";
        private const string c_CorporateNameHistory = "Corporate_name_history";
        private const string c_AmalgamatingCorporation = "Amalgamating_Corporation";
        private const string c_LastDocumentRecorded = "Last_Document_Recorded";

        /// <summary>
        /// Date pattern used both when reading dates and when writing them, so a date written as
        /// 03/15/2001 reads back with the same month-first order.
        /// </summary>
        private const string c_DateFormat = "MM/dd/yyyy";
        private const string c_CultureInfoProvider = "en-US";
        /// <summary>
        /// One en-US culture per instance, shared by parsing and MapCorporationToRENBEDOR, so both
        /// directions format dates alike.
        /// </summary>
        System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo(c_CultureInfoProvider);

        /// <summary>
        /// Only these scalar names are indexed. Effective Date appears only inside name history
        /// groups, and section data comes from groups rather than values.
        /// </summary>
        string[] fieldList =
            {
                c_Subjurisdiction,
                c_SearchDate,
                c_CertificationDate,
                c_CorporationName,
                c_CorporationNumber,
                c_IncorporationDate,
                c_CorporationType,
                c_Status
            };

        /// <summary>
        /// Leaves every property null; calling MapCorporationToRENBEDOR on such an object throws
        /// NullReferenceException no later than the Administrators loop, which reads Count of a
        /// null list.
        /// </summary>
        public JCESCOBNISCorporation()
        { }

        /// <summary>
        /// Only datas[0] is parsed; later entries are ignored, and an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public JCESCOBNISCorporation(RENBEDORSoap.RENBEDORData[] datas)
        {
            ParseCorporation(datas[0]);
        }

        private void ParseCorporation(RENBEDORSoap.RENBEDORData datas)
        {
            // Keys must be unique: a listed name appearing twice among the entry's values makes
            // ToDictionary throw ArgumentException.
            var fieldDict = datas.values
                     .Where(obj => fieldList.Contains(obj.name))
                     .Select(obj => new { name = obj.name, value = obj.value })
                     .ToDictionary(g => g.name, g => g.value);

            this.Subjurisdiction = Utils.GetFieldValue(fieldDict, c_Subjurisdiction);
            this.SearchDate = Utils.GetDateTimeFieldValue(fieldDict, c_SearchDate, c_DateFormat, this.provider);
            this.CertificateDate = Utils.GetDateTimeFieldValue(fieldDict, c_CertificationDate, c_DateFormat, this.provider);
            this.CorporationName = Utils.GetFieldValue(fieldDict, c_CorporationName);
            // Kept as text here, unlike the pre-search result, so the number is written back
            // exactly as it was read.
            this.CorporationNumber = Utils.GetFieldValue(fieldDict, c_CorporationNumber);
            this.IncorporationDate = Utils.GetDateTimeFieldValue(fieldDict, c_IncorporationDate, c_DateFormat, this.provider);
            this.CorporationType = Utils.GetFieldValue(fieldDict, c_CorporationType);
            this.Status = Utils.GetFieldValue(fieldDict, c_Status);

            // Each section parser searches the whole group array by name. The mailing address and
            // last document parsers use First and throw InvalidOperationException when their group
            // is absent, while the list sections pass an empty list on to the mapper.
            ParseMailingAddress(ref datas);
            ParseAdministrators(ref datas);
            ParseCorporateNameHistory(ref datas);
            ParseAmalgamatingCorporation(ref datas);
            ParseLastDocumentRecorded(ref datas);
        }

        /// <summary>
        /// Appends to the caller's lists without clearing them, so calling twice duplicates every
        /// entry. Scalars all carry instance 1, and a null date becomes an empty string.
        /// </summary>
        public void MapCorporationToRENBEDOR(ref List<RENBEDORSoap.RENBEDORValue> values, ref List<RENBEDORSoap.RENBEDORGroup> groups)
        {
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_Subjurisdiction, value = Subjurisdiction });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_SearchDate, value = this.SearchDate != null ? this.SearchDate.Value.ToString(c_DateFormat, this.provider) : string.Empty });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CertificationDate, value = this.CertificateDate != null ? this.CertificateDate.Value.ToString(c_DateFormat, this.provider) : string.Empty });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CorporationName, value = this.CorporationName });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CorporationNumber, value = this.CorporationNumber });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_IncorporationDate, value = this.IncorporationDate != null ? this.IncorporationDate.Value.ToString(c_DateFormat, this.provider) : string.Empty });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CorporationType, value = this.CorporationType });
            values.Add(new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_Status, value = this.Status });

            // The address is written as a single group with instance 1, matching the First lookup
            // in ParseMailingAddress.
            groups.Add(new RENBEDORSoap.RENBEDORGroup { instance = 1, name = c_MailingAddress, values = JCESCOBNISCorporationMapper.MapAddress(this.MailingAddress) });

            // Repeated groups share one name and are told apart by instance, numbered from 1 in
            // list order: three administrators give Administrator groups with instances 1, 2 and
            // 3.
            for (int ctr = 0; ctr < this.Administrators.Count; ctr++)
            {
                groups.Add(new RENBEDORSoap.RENBEDORGroup { instance = (ctr + 1), name = c_Administrator, values = JCESCOBNISCorporationMapper.MapAdministrators(this.Administrators[ctr]) });
            }

            // A name history entry goes out as its name then its effective date, and an amalgamating
            // corporation as its name then its number, in the order the parsers read them back.
            for (int ctr = 0; ctr < this.CorporateNameHistory.Count; ctr++)
            {
                // A null EffectiveDate is written as an empty string; otherwise a date such as
                // March 15, 2001 becomes 03/15/2001.
                groups.Add(new RENBEDORSoap.RENBEDORGroup { instance = (ctr + 1), name = c_CorporateNameHistory, values = new[] { new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CorporationName, value = this.CorporateNameHistory[ctr].CorporateName }, new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_EffectiveDate, value = this.CorporateNameHistory[ctr].EffectiveDate != null ? this.CorporateNameHistory[ctr].EffectiveDate.Value.ToString(c_DateFormat, this.provider) : string.Empty } } });
            }

            for (int ctr = 0; ctr < this.AmalgamatingCorporation.Count; ctr++)
            {
                // The number is written through ToString, and the pair reuses the scalar names
                // Corporation Name and Corporation Number inside each group.
                groups.Add(new RENBEDORSoap.RENBEDORGroup { instance = (ctr + 1), name = c_AmalgamatingCorporation, values = new[] { new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CorporationName, value = this.AmalgamatingCorporation[ctr].CorporateName }, new RENBEDORSoap.RENBEDORValue { instance = 1, name = c_CorporationNumber, value = this.AmalgamatingCorporation[ctr].CorporateNumber.ToString() } } });
            }
        }

        public string Subjurisdiction { get; set; }
        public DateTime? SearchDate { get; set; }
        /// <summary>
        /// CurrencyDate, DateFrom and DateTo are never filled by parsing and never written by
        /// MapCorporationToRENBEDOR.
        /// </summary>
        public DateTime? CurrencyDate { get; set; }
        public DateTime? CertificateDate { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string CorporationName { get; set; }
        public string CorporationNumber { get; set; }
        public DateTime? IncorporationDate { get; set; }
        public string CorporationType { get; set; }
        public string Status { get; set; }
        public JCESCOBNISAddress MailingAddress { get; set; }
        public List<JCESCOBNISAdministrator> Administrators { get; set; }
        public List<JCESCOBNISCorporateNameHistory> CorporateNameHistory { get; set; }
        public List<JCESCOBNISAmalgamatingCorporation> AmalgamatingCorporation { get; set; }
        public JCESCOBNISLastDocumentRecorded LastDocumentRecorded { get; set; }

        /// <summary>
        /// The ref parameter is only read; the first group named Mailing Address is used even if
        /// more exist.
        /// </summary>
        private void ParseMailingAddress(ref RENBEDORSoap.RENBEDORData datas)
        {
            RENBEDORSoap.RENBEDORGroup group = datas.groups.Where(oName => oName.name == c_MailingAddress).Select(obj => obj).First();
            JCESCOBNISAddress address = null;
            JCESCOBNISCorporationMapper.MapAddress(group, out address);
            this.MailingAddress = address;
        }
        private void ParseAdministrators(ref RENBEDORSoap.RENBEDORData datas)
        {
            // All Administrator groups are collected in array order and handed to the mapper
            // together.
            List<RENBEDORSoap.RENBEDORGroup> groups = datas.groups.Where(oName => oName.name == c_Administrator).Select(grp => grp).ToList();
            List<JCESCOBNISAdministrator> administrators = null;
            JCESCOBNISCorporationMapper.MapAdministrators(groups, out administrators);
            this.Administrators = administrators;
        }
        private void ParseCorporateNameHistory(ref RENBEDORSoap.RENBEDORData datas)
        {
            // Name history groups are gathered the same way; the mapper's out list replaces any
            // earlier value of the property.
            var groups = datas.groups.Where(oName => oName.name == c_CorporateNameHistory).Select(obj => obj).ToList();
            List<JCESCOBNISCorporateNameHistory> corpNameHistory = null;
            JCESCOBNISCorporationMapper.MapCorporateNameHistory(groups, out corpNameHistory);
            this.CorporateNameHistory = corpNameHistory;
        }
        private void ParseAmalgamatingCorporation(ref RENBEDORSoap.RENBEDORData datas)
        {
            // Amalgamating corporation groups, in array order, go to the mapper as one list.
            var groups = datas.groups.Where(oName => oName.name == c_AmalgamatingCorporation).Select(obj => obj).ToList();
            List<JCESCOBNISAmalgamatingCorporation> amalgamatingCorp = null;
            JCESCOBNISCorporationMapper.MapAmalgamatingCorporation(groups, out amalgamatingCorp);
            this.AmalgamatingCorporation = amalgamatingCorp;
        }
        private void ParseLastDocumentRecorded(ref RENBEDORSoap.RENBEDORData datas)
        {
            // Takes the first Last_Document_Recorded group; if none is present, First throws
            // InvalidOperationException before the mapper runs.
            var group = datas.groups.Where(oName => oName.name == c_LastDocumentRecorded).Select(obj => obj).First();
            JCESCOBNISLastDocumentRecorded lastDocRecorded;
            JCESCOBNISCorporationMapper.MapLastDocumentRecorded(group, out lastDocRecorded);
            this.LastDocumentRecorded = lastDocRecorded;
        }
    }
}
