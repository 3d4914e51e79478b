/*
 * Turns one pre-search result, given as name/value pairs, into a typed record. The constructor
 * keeps only the pairs whose names appear in fieldList and indexes them by name. It then reads
 * each property through Utils: the corporation number becomes a long, and the incorporation date
 * becomes a nullable DateTime read with a fixed month-first pattern. The parameterless constructor
 * leaves every property at its default.
 */
using OBVATO.RENBEDOR.Client;
using OBVATO.RENBEDOR.RENBEDORSoap;
using System;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    public class JCECIPreSearchResult
    {
        private const string c_CorporationName = "Corporation Name";
        private const string c_CorporationNumber = "Corporation Number";
        private const string c_IncorporationDate = "Incorporation Date";
        private const string c_Status = "Status";
        private const string c_Type = "Type";
        private const string c_Share = "Share";
        private const string c_Jurisdiction = "Jurisdiction";
        private const string c_Other = "Other";
        private const string c_CanOrAmalgamatedOrInactDate = "Can Or Amalgamated Or Inact Date";
        private const string c_Amalg = "Amalg";

        private const string c_DateFormat = "MM/dd/yyyy";
        private const string c_CultureInfoProvider = "en-US";

        /// <summary>
        /// Names outside this list are dropped before indexing, so extra pairs in the result are
        /// ignored.
        /// </summary>
        string[] fieldList =
            {
                c_CorporationName,
                c_CorporationNumber,
                c_IncorporationDate,
                c_Status,
                c_Type,
                c_Share,
                c_Jurisdiction,
                c_Other,
                c_CanOrAmalgamatedOrInactDate,
                c_Amalg
            };

        public JCECIPreSearchResult()
        { }

        public JCECIPreSearchResult(RENBEDORSoap.RENBEDORValue[] values)
        {
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo(c_CultureInfoProvider);

            // ToDictionary throws ArgumentException if a listed name occurs twice in values; a
            // listed name that is absent simply has no key.
            var fieldDict = values
                    .Where(obj => fieldList.Contains(obj.name))
                    .Select(obj => new { name = obj.name, value = obj.value })
                    .ToDictionary(g => g.name, g => g.value);

            this.CorporationName = Utils.GetFieldValue(fieldDict, c_CorporationName);
            var x = Utils.GetFieldValue(fieldDict, c_CorporationNumber);
            // An empty number string gives 0. Any other text must be a whole number within long
            // range, or Convert.ToInt64 throws FormatException or OverflowException; for example,
            // "12345" gives 12345.
            this.CorporationNumber = x != string.Empty ? Convert.ToInt64(x) : 0;
            // The MM/dd/yyyy pattern and en-US culture are handed to Utils, so a value such as
            // 03/15/2001 is read month first as March 15.
            this.IncorporationDate = Utils.GetDateTimeFieldValue(fieldDict, c_IncorporationDate, c_DateFormat, provider);
            this.Status = Utils.GetFieldValue(fieldDict, c_Status);
            this.Type = Utils.GetFieldValue(fieldDict, c_Type);
            this.Share = Utils.GetFieldValue(fieldDict, c_Share);
            this.Jurisdiction = Utils.GetFieldValue(fieldDict, c_Jurisdiction);
            this.Other = Utils.GetFieldValue(fieldDict, c_Other);
            this.CanOrAmalgamatedOrInactDate = Utils.GetFieldValue(fieldDict, c_CanOrAmalgamatedOrInactDate);
            this.Amalg = Utils.GetFieldValue(fieldDict, c_Amalg);
        }

        public string CorporationName { get; set; }
        public long CorporationNumber { get; set; }
        public DateTime? IncorporationDate { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string Share { get; set; }
        public string Jurisdiction { get; set; }
        public string Other { get; set; }
        public string CanOrAmalgamatedOrInactDate { get; set; }
        public string Amalg { get; set; }
    }
}
