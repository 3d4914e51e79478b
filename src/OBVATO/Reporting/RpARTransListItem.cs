/*
 * Builds one flat row of the accounts-receivable transaction list from either a client or a trust
 * transaction. Both constructors take the same three steps: look up matter details by matter id
 * and context, wrap the transaction as a journal transaction, and compute the amount columns with
 * RpARTransListAmount. The three wrapped objects stay internal, and their fields are exposed as
 * read-only public properties whose names start with the wrapped object's name, so a report can
 * bind to plain columns.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Reporting
{
    public class RpARTransListItem
    {
        public RpARTransListItem(ClientTransaction trans)
        {
            // Matter details are fetched by the transaction's matter id and context through
            // CreateWithCache rather than built directly.
            Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
            Transaction = new RpARJournalTransaction(trans);
            Summary = new RpARTransListAmount(trans);
        }

        public RpARTransListItem(TrustTransaction trans)
        {
            Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
            Transaction = new RpARJournalTransaction(trans);
            Summary = new RpARTransListAmount(trans);
        }

        /// <summary>
        /// Every Matter-prefixed property below reads through this object without a null check, so
        /// it must be set before any of them is read.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }

        public int MatterMatterId => Matter.MatterId;

        public string MatterMatterNumber => Matter.MatterNumber;

        public System.DateTime? MatterOpenDate => Matter.OpenDate;

        public System.DateTime? MatterEndDate => Matter.EndDate;

        public int MatterClientId => Matter.ClientId;

        public string MatterClientName => Matter.ClientName;

        public string MatterClientNumber => Matter.ClientNumber;

        public string MatterClientPhone => Matter.ClientPhone;

        public int MatterERDId => Matter.ERDId;

        public string MatterERDName => Matter.ERDName;

        public int MatterERCId => Matter.ERCId;

        public string MatterERCName => Matter.ERCName;

        public string MatterMatterDescription => Matter.MatterDescription;

        public string MatterMatterType => Matter.MatterType;

        public string MatterPriceMode => Matter.PriceMode;

        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;

        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;

        public string MatterMatterState => Matter.MatterState;

        public int MatterInfoBureauId => Matter.InfoBureauId;

        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;

        internal RpARJournalTransaction Transaction { get; set; }

        /// <summary>
        /// These Transaction-prefixed properties dereference Transaction directly and throw if it
        /// is null.
        /// </summary>
        public int TransactionId => Transaction.Id;

        public string TransactionTransNumber => Transaction.TransNumber;

        public DateTime TransactionTransDate => Transaction.TransDate;

        public string TransactionTransType => Transaction.TransType;

        public string TransactionReference => Transaction.Reference;

        public string TransactionDescription => Transaction.Description;

        public bool TransactionIsCanceled => Transaction.IsCanceled;

        /// <summary>
        /// Unlike the properties above, this one and the next guard against a null Transaction; -1
        /// is returned both when Transaction is null and when its PriceMode has no value.
        /// </summary>
        public int TransactionPriceModeSystemId => Transaction != null ? (Transaction.PriceMode ?? -1) : -1;

        public string TransactionPriceMode => Transaction != null ? Transaction.PriceModeString : "";

        /// <summary>
        /// The Summary-prefixed properties copy the amount columns and throw if Summary is null.
        /// </summary>
        internal RpARTransListAmount Summary { get; set; }

        public decimal SummaryInvoiced => Summary.Invoiced;

        public decimal SummaryPayment => Summary.Payment;

        public decimal SummaryCredit => Summary.Credit;

        public decimal SummaryOther => Summary.Other;

        public decimal SummaryRadiation => Summary.Radiation;

        public decimal SummaryBadDeptProv => Summary.BadDeptProv;

        public decimal SummaryCAR => Summary.CAR;

        public decimal SummaryTrustFee => Summary.TrustFee;

        public decimal SummaryTrustSettlement => Summary.TrustSettlement;

        public decimal SummaryTrustBalance => Summary.TrustBalance;

        public string SummaryTrustAccount => Summary.TrustAccount;

        /// <summary>
        /// The two running sums are zero unless a caller sets them on Summary after construction.
        /// </summary>
        public decimal SummaryCAR_SumRunning => Summary.CAR_SumRunning;

        public decimal SummaryTrust_SumRunning => Summary.Trust_SumRunning;

        /// <summary>
        /// Neither constructor sets this flag, so it is false until a caller sets it.
        /// </summary>
        public bool HasOnlyOneMatter { get; set; }
    }
}
