/*
 * Groups a matter's invoices with their payers for a report. The constructor loads the matter of
 * the first transaction and builds its report data. It then creates each indexed transaction again
 * by Id as a full sub-ledger transaction and wraps it in an RpBasicInvoice, which reads the date,
 * total, number and payers. The Matter properties read through to the internal RpMatterInfos.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpInvoicePayerByMatter
    {
        public RpInvoicePayerByMatter(List<IndexedSubLedgerTransaction> transactions, Context context)
        {
            // The matter comes from the first transaction only, and the MatterId of the others is
            // not checked. An empty list makes First throw, and a null MatterId becomes 0.
            Matter matter = Singleton<MatterCreator>.Instance.Create(transactions.First().MatterId.GetValueOrDefault(), context);

            Matter = new RpMatterInfos(matter);

            Invoices = new List<RpBasicInvoice>();

            foreach (var item in transactions)
            {
                // Each invoice reads a transaction created from the entry's Id. Entries are
                // handled in list order, so Invoices keeps the order of the input.
                SubLedgerTransaction subTrans = Singleton<SubLedgerTransactionCreator>.Instance.Create(item.Id, context);
                Invoices.Add(new RpBasicInvoice(subTrans));
            }
        }

        internal RpMatterInfos Matter { get; set; }
        public int MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public Nullable<System.DateTime> MatterOpenDate { get { return Matter.OpenDate; } }
        public Nullable<System.DateTime> MatterEndDate { get { return Matter.EndDate; } }
        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public int MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public int MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }
        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        public List<RpBasicInvoice> Invoices { get; set; }
    }

    public class RpBasicInvoice
    {
        public RpBasicInvoice(SubLedgerTransaction trans)
        {
            // A transaction with no date gets the current local time as its invoice date.
            InvoiceDate = trans.TransDate.GetValueOrDefault(System.DateTime.Now);
            InvoiceTotal = trans.TotalTransAmount;
            InvoiceNumber = trans.Number;

            bool solidarity = false;
            // GetPayerFromInvoice returns the payers and reports a solidarity flag through its out
            // parameter. That flag is copied to IsSolidarityPayers.
            Payers = OBVATO.Reporting.BusinessTools.BTRpData.GetPayerFromInvoice(trans, out solidarity);
            IsSolidarityPayers = solidarity;
        }
        /// <summary>
        /// Leaves Payers null and every other property at its default.
        /// </summary>
        public RpBasicInvoice() { }
        
        public System.DateTime InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal InvoiceTotal { get; set; }
        public List<RpInvoicePayer> Payers { get; set; }
        public bool IsSolidarityPayers { get; set; }
    }
}
