/*
 * Holds one line of a LEDES 1998BI export. It adds to the LEDES1998BRow fields the purchase order,
 * tax totals, currency, timekeeper, law firm and client address data. The v2 file creator fills
 * the line-item tax fields in FillActivityData.
 */
using OBVATO.Utilities.Reflection;

namespace OBVATO.Core.BusinessTools
{
    internal class LEDES1998BIRow : LEDES1998BRow
    {
        public string PoNumber { get; set; }
        public string ClientTaxId { get; set; }
        public string MatterName { get; set; }
        public decimal InvoiceTaxTotal { get; set; }
        public decimal InvoiceNetTotal { get; set; }
        public string InvoiceCurrency { get; set; }
        public string TimeKeeperLastName { get; set; }
        public string TimeKeeperFirstName { get; set; }
        public string AccountType { get; set; }

        public string LawFirmName { get; set; }
        public string LawFirmAddress1 { get; set; }
        public string LawFirmAddress2 { get; set; }
        public string LawFirmCity { get; set; }
        public string LawFirmState { get; set; }
        public string LawFirmPostCode { get; set; }
        public string LawFirmCountry { get; set; }

        public string ClientName { get; set; }
        public string ClientAddress1 { get; set; }
        public string ClientAddress2 { get; set; }
        public string ClientCity { get; set; }
        public string ClientState { get; set; }
        public string ClientPostCode { get; set; }
        public string ClientCountry { get; set; }
        /// <summary>
        /// The three LI tax fields keep their defaults unless the invoice carries taxes and the
        /// activity yields computed taxes. LITaxRate is then a sum of variable rates rather than a
        /// single rate.
        /// </summary>
        public decimal LITaxRate { get; set; }
        public decimal LITaxTotal { get; set; }
        public string LITaxType { get; set; }
    }
}
