using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// What the matters of an invoice were billed and paid up to the invoice (the cumulative
    /// block of the invoice): fees, outlays, total billed (taxes included), interest, payments,
    /// credit notes, radiations, bad debt provisions, the receivable, the trust advances and
    /// their settlement, per matter, and the date of the previous invoice. All zero by default.
    /// </summary>
    public class RpInvoiceCumulative
    {
        public RpInvoiceCumulative()
        {
            TrustByMatter = new List<RpTrustByMatter>();
        }

        public decimal TotalFee { get; set; }
        public decimal TotalOutlay { get; set; }
        public decimal Invoiced { get; set; }
        public decimal Interest { get; set; }
        public decimal Paid { get; set; }
        public decimal Credit { get; set; }
        public decimal Radiation { get; set; }
        public decimal BadDebtProvision { get; set; }
        public decimal Receivable { get; set; }
        public decimal AdvanceFee { get; set; }
        public decimal AdvanceSettlement { get; set; }
        public DateTime? LastInvoice { get; set; }
        public List<RpTrustByMatter> TrustByMatter { get; set; }
    }
}
