/*
 * Describes one invoice in a batch run, flattening its matter and print options into read-only
 * properties over private wrappers. Three constructors fill it: an empty one, one that copies an
 * existing client invoice, and one that starts from a matter and an invoice draft with no invoice
 * yet. DraftAmount and DraftAmountModified record the draft's subtotal and whether it differs from
 * the invoice's before-tax amount. No constructor sets IsError, ErrorMessage or JZShared, so they
 * keep their defaults until the caller assigns them.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpInvoiceBatch
    #region Constructors

	{
		/// <summary>
		/// Leaves every property at its default, including the private Matter and Options wrappers.
		/// </summary>
		public RpInvoiceBatch()
		{
		}
		
		/// <summary>
		/// Copies the invoice's fields one by one, then derives the draft figures.
		/// </summary>
		public RpInvoiceBatch(RpClientInvoice invoice, InvoiceDraft draft)
		{
			Options = invoice.Options;
			InvoiceId = invoice.InvoiceId;
			InvoiceDate = invoice.InvoiceDate;
			Matter = invoice.Matter;
			Number = invoice.Number;
			BeforeTaxMnt = invoice.BeforeTaxMnt;
			InvoicedMnt = invoice.InvoicedMnt;
			AdvanceMnt = invoice.AdvanceMnt;
			PrevBalanceMnt = invoice.PrevBalanceMnt;
			PayableMnt = invoice.PayableMnt;
			FeeActivitesMnt = invoice.FeeActivitesMnt;
			FeeAdjustMnt = invoice.FeeAdjustMnt;
			OutlayAdjustMnt = invoice.OutlayAdjustMnt;
			Remark = invoice.Remark;
			Language = invoice.Language;

			// With a draft, DraftAmount takes its SubTotal, and the modified flag compares that
			// subtotal to BeforeTaxMnt through AmountNotEqual. For example, BeforeTaxMnt 500 and
			// SubTotal 450 give DraftAmount 450 and a flag from AmountNotEqual(450, 500). Without
			// a draft, DraftAmount falls back to BeforeTaxMnt and is marked unmodified.
			if (draft != null)
			{
				DraftAmount = draft.SubTotal;
				DraftAmountModified = draft.SubTotal.AmountNotEqual(BeforeTaxMnt);
			}
			else
			{
				DraftAmount = BeforeTaxMnt;
				DraftAmountModified = false;
			}
		}
	    /// <summary>
	    /// Builds a row for a matter that has only a draft. The draft must not be null, because it
	    /// is read directly. InvoiceId, Number, Language and every Mnt amount stay at their
	    /// defaults, and a missing draft InvoiceDate becomes default(DateTime) rather than null.
	    /// </summary>
	    public RpInvoiceBatch(Matter matter, InvoiceDraft draft)
		{
			Options = new RpInvoiceOptions();
	        // Matter info comes from CreateWithCache here, while the invoice constructor takes the
	        // invoice's existing Matter.
	        Matter = RpMatterInfos.CreateWithCache(matter);
			InvoiceDate = draft.InvoiceDate.GetValueOrDefault();
			DraftAmount = draft.SubTotal;
			DraftAmountModified = false;
		}
        #endregion
		public int InvoiceId { get; set; } 
		public DateTime InvoiceDate { get; set; } 
		private RpMatterInfos Matter { get; set; }
        
        public int MatterMatterId
        {
            get { return Matter.MatterId; }
        }
        
        public string MatterMatterNumber
        {
            get { return Matter.MatterNumber; }
        }
        
        public DateTime? MatterOpenDate
        {
            get { return Matter.OpenDate; }
        }
        
        public DateTime? MatterEndDate
        {
            get { return Matter.EndDate; }
        }
        
        public int MatterClientId
        {
            get { return Matter.ClientId; }
        }
        
        public string MatterClientName
        {
            get { return Matter.ClientName; }
        }
        
        public string MatterClientNumber
        {
            get { return Matter.ClientNumber; }
        }
        
        public string MatterClientPhone
        {
            get { return Matter.ClientPhone; }
        }
        
        public int MatterERDId
        {
            get { return Matter.ERDId; }
        }
        
        public string MatterERDName
        {
            get { return Matter.ERDName; }
        }
        
        public int MatterERCId
        {
            get { return Matter.ERCId; }
        }
        
        public string MatterERCName
        {
            get { return Matter.ERCName; }
        }
        
        public string MatterMatterDescription
        {
            get { return Matter.MatterDescription; }
        }
        
        public string MatterMatterType
        {
            get { return Matter.MatterType; }
        }
        
        public string MatterPriceMode
        {
            get { return Matter.PriceMode; }
        }
        
        public int MatterPriceModeSystemId
        {
            get { return Matter.PriceModeSystemId; }
        }
        
        public decimal MatterFlatRateAmount
        {
            get { return Matter.FlatRateAmount; }
        }
        
        public List<RpNoteRow> MatterNotes
        {
            get { return Matter.Notes; }
        }
        
        public string MatterMatterState
        {
            get { return Matter.MatterState; }
        }
        
        public int MatterInfoBureauId
        {
            get { return Matter.InfoBureauId; }
        }
        
        public string MatterInfoBureauIdentifiant
        {
            get { return Matter.InfoBureauIdentifiant; }
        }

        public string MatterInvoiceNote
        {
        	get { return Matter.MatterInvoiceNote; }
        }
		public string Number { get; set; } 
		public decimal DraftAmount { get; set; } 
		public bool DraftAmountModified { get; set; } 
		public decimal BeforeTaxMnt { get; set; } 
		public decimal InvoicedMnt { get; set; } 
		public decimal AdvanceMnt { get; set; } 
		public decimal PrevBalanceMnt { get; set; } 
		public decimal PayableMnt { get; set; } 
		public decimal FeeActivitesMnt { get; set; } 
		public decimal FeeAdjustMnt { get; set; } 
		public decimal OutlayAdjustMnt { get; set; } 
		public string Remark { get; set; } 
		public string Language { get; set; } 
		public bool IsError { get; set; } 
		public string ErrorMessage { get; set; } 
		/// <summary>
		/// Options feeds the four OptionsPrint flags below. The draft constructor supplies a new
		/// RpInvoiceOptions, so those flags are whatever its defaults are.
		/// </summary>
		private RpInvoiceOptions Options { get; set; }

		public bool OptionsPrintPreviousBalance
		{
			get { return Options.PrintPreviousBalance; }
		}
		public bool OptionsPrintVentilation
		{
			get { return Options.PrintVentilation; }
		}
		public bool OptionsPrintCumulative
		{
			get { return Options.PrintCumulative; }
		}
		public bool OptionsPrintAdvance
		{
			get { return Options.PrintAdvance; }
		}

		public bool JZShared { get; set; }
	}
}
