/*
 * Builds one row of an accounts-payable transaction list from a supplier transaction. The
 * constructor loads the matter's report data through RpMatterInfos.CreateWithCache and wraps the
 * transaction as a journal entry. It then computes the amount split with RpAPTransListAmount. The
 * public Matter, Transaction and Summary properties read through to those three internal objects,
 * giving a report a flat set of columns.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    public class RpAPTransListItem
    {
        public RpAPTransListItem(SupplierTransaction trans)
        {
            // The matter lookup uses the matter id together with the transaction's own context.
            Matter = RpMatterInfos.CreateWithCache((int)trans.MatterId, trans.Context);

            Transaction = new RpAPJournalTransaction(trans);

            Summary = new RpAPTransListAmount(trans);
        }

        /// <summary>
        /// Matter, Transaction and Summary are each set once in the constructor. The read-through
        /// properties below use them without a null check.
        /// </summary>
        internal RpMatterInfos Matter { get; set; } 
        public int MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public  Nullable<System.DateTime> MatterOpenDate { get { return Matter.OpenDate; } }
        public  Nullable<System.DateTime> MatterEndDate { get { return Matter.EndDate; } }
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
        public System.Collections.Generic.List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        internal RpAPJournalTransaction Transaction { get; set; }
        public int TransactionId { get { return Transaction.Id; } }
        public string TransactionTransNumber { get { return Transaction.TransNumber; } }
        public System.DateTime TransactionTransDate { get { return Transaction.TransDate; } }
        public string TransactionTransType { get { return Transaction.TransType; } }
        public string TransactionReference { get { return Transaction.Reference; } }
        public string TransactionDescription { get { return Transaction.Description; } }
        public bool TransactionIsCanceled { get { return Transaction.IsCanceled; } }
        public string TransactionCheckNumber { get { return Transaction.CheckNumber; } }
        
        internal RpAPTransListAmount Summary { get; set; }
        public Decimal SummaryInvoiced { get { return Summary.Invoiced; } } 
        public Decimal SummaryPayment { get { return Summary.Payment; } }
        public Decimal SummaryCredit { get { return Summary.Credit; } }
        public Decimal SummaryCAP { get { return Summary.CAP; } }

        /// <summary>
        /// Gives the open balance of this row alone: Invoiced minus Payment and Credit. An invoice
        /// of 1000 with 300 paid gives 700, and a row with Credit 200 and nothing paid gives -200.
        /// </summary>
        public decimal Normalized { get { return Summary.Invoiced - (Summary.Payment + Summary.Credit); } }
        /// <summary>
        /// A plain settable value that nothing in this class computes. A running balance over
        /// several rows has to be filled in from outside after the rows are built.
        /// </summary>
        public decimal Normalized_SumRunning { get; set; }
    }
}
