/*
 * Links a matter, an invoice and an optional trust withdrawal into one report row, with two flags
 * and an amount. Nothing is loaded here. The caller sets the internal Matter, Invoice and
 * Withrawal objects after construction, and the public properties read through to them.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpInvoiceTrustWithdrawal
    {
        /// <summary>
        /// Creates an empty row. Matter and Invoice stay null until they are set, so reading any
        /// Matter or Invoice property before then throws NullReferenceException.
        /// </summary>
        public RpInvoiceTrustWithdrawal(){ }

        /// <summary>
        /// IsActive, IsUsed and Amount are plain values filled by the caller; this class does not
        /// derive them.
        /// </summary>
        public bool IsActive { get; set; }
        public bool IsUsed { get; set; }
        public decimal Amount { get; set; }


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

        internal RpARJournalDetail Invoice { get; set; }
        /// <summary>
        /// Invoice values come from two parts of RpARJournalDetail. Id, date, number and price mode
        /// come from Transaction, and the amounts come from Summary.
        /// </summary>
        public int InvoiceId { get { return Invoice.Transaction.Id; } }
        public System.DateTime InvoiceDate { get { return Invoice.Transaction.TransDate; } }
        public string InvoiceNumber { get { return Invoice.Transaction.TransNumber; } }
        public decimal InvoiceOutlay { get { return Invoice.Summary.Outlay; } }
        public decimal InvoiceFee { get { return Invoice.Summary.Fee; } }
        public decimal InvoiceTaxGST { get { return Invoice.Summary.TaxGST; } }
        public decimal InvoiceTaxPST { get { return Invoice.Summary.TaxPST; } }
        public decimal InvoiceTotal { get { return Invoice.Summary.InvoiceTotal; } }
        /// <summary>
        /// The subtotal is the stored before-taxes figure; it is not computed from the total and
        /// taxes here.
        /// </summary>
        public decimal InvoiceSubtotal { get { return Invoice.Summary.BeforeTaxes; } }
        /// <summary>
        /// A missing price mode is reported as -1.
        /// </summary>
        public int InvoicePriceModeSystemId { get { return Invoice.Transaction.PriceMode.GetValueOrDefault(-1); } }
        public string InvoicePriceMode { get { return Invoice.Transaction.PriceModeString; } }

        /// <summary>
        /// The withdrawal may be absent, so every property below checks it for null.
        /// </summary>
        internal RpTrustTransaction Withrawal { get; set; }
        /// <summary>
        /// With no withdrawal, the ids read 0, the texts read an empty string and the date reads
        /// null. A row without a withdrawal can still be read in full.
        /// </summary>
        public int WithrawalTransId { get { return Withrawal != null ? Withrawal.TransId : 0; } }
        public string WithrawalTransNumber { get { return Withrawal != null ? Withrawal.TransNumber : ""; } }
        public string WithrawalTransType { get { return Withrawal != null ? Withrawal.TransType : ""; } }
        public System.DateTime? WithrawalTransDate { get { return Withrawal != null ? new Nullable<DateTime>(Withrawal.TransDate) : null; } }
        public string WithrawalTransRef { get { return Withrawal != null ? Withrawal.TransRef : ""; } }
        public string WithrawalTransDescription { get { return Withrawal != null ? Withrawal.TransDescription : ""; } }
        public int WithrawalAccountId { get { return Withrawal != null ? Withrawal.AccountId : 0; } }
        public string WithrawalAccountNumber { get { return Withrawal != null ? Withrawal.AccountNumber : ""; } }
        public string WithrawalAccountName { get { return Withrawal != null ? Withrawal.AccountName : ""; } }
    }
}
