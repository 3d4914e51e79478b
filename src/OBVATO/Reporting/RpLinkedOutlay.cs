/*
 * Builds a report row that links a purchase sub-ledger transaction to the activity that carries
 * it, with two matter snapshots, purchase figures and activity figures. The parameterless
 * constructor yields an empty row, and CreateFromActivity is the path that fills one. It returns
 * null instead of a partial row when the activity has no source transaction or no matter, or when
 * the transaction has no referenced matter. Both matter wrappers are shown as flat read-only
 * columns, and the purchase and activity values are plain settable fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpLinkedOutlay
    #region Constructors

	{
		public RpLinkedOutlay()
		{
		}
		#endregion

		/// <summary>
		/// Reads the activity's source transaction and the two matters first, returning null on the
		/// first one that is missing. Only after all three are found does it fill the row.
		/// </summary>
		public static RpLinkedOutlay CreateFromActivity(Activity activity)
		{
			RpLinkedOutlay rp = new RpLinkedOutlay();
        	SubLedgerTransaction sl = activity.SrcTrans;
			if (sl == null) return null;
			Matter matterSupplier = activity.Matter;
			if (matterSupplier == null)	return null;
			Matter matterClient = sl.MatterRef;
			if (matterClient == null) return null;

			// SupplierMatter is taken from the transaction's MatterRef and ClientMatter from the
			// activity's own Matter, both through CreateWithCache.
			rp.SupplierMatter = RpMatterInfos.CreateWithCache(matterClient);
			rp.ClientMatter = RpMatterInfos.CreateWithCache(matterSupplier);

			// PurchaseAmount is the full transaction total. PurchaseNoGL stays null unless a GL
			// transaction is linked.
			rp.PurchaseId = sl.Id;
			rp.PurchaseTransNumber = sl.Number;
			rp.PurchaseTransDate = sl.TransDate.GetValueOrDefault();
			rp.PurchaseTransType = sl.TransType.GetEnumDescription();
			rp.PurchaseReference = sl.Reference;
			rp.PurchaseDescription = sl.Description;
			rp.PurchaseAmount = sl.TotalTransAmount;
			// A linked GL transaction supplies the GL number. It fills Reference and Description
			// only where the sub-ledger values are null or empty, so non-empty sub-ledger text
			// wins.
			if (sl.GLTransactionRef != null)
			{
				rp.PurchaseNoGL = sl.GLTransactionRef.Number;
				if (string.IsNullOrEmpty(rp.PurchaseReference)) rp.PurchaseReference = sl.GLTransactionRef.Reference;
				if (string.IsNullOrEmpty(rp.PurchaseDescription)) rp.PurchaseDescription = sl.GLTransactionRef.Description;
			}
			// Starts from the total and, for a supplier transaction with a tax list, subtracts
			// every computed tax: a total of 115 with taxes of 5 and 10 gives 100. Any other
			// transaction type, or a missing tax list, leaves it equal to PurchaseAmount.
			rp.PurchaseBeforeTaxes = sl.TotalTransAmount;
        	if (sl is SupplierTransaction)
			{
				SupplierTransaction sp = sl.CastTo<SupplierTransaction>();
				if (sp.Taxes != null && sp.Taxes.Taxes != null)
				rp.PurchaseBeforeTaxes -= sp.Taxes.Taxes.Sum(x => x.ComputedTax);
			}
			// ActivityCode reads activity.Definition directly, so the activity needs a definition.
			rp.ActivityId = activity.Id;
			// A null activity amount is reported as 0.
			rp.ActivityAmount = activity.Amount.GetValueOrDefault();
			rp.ActivityCode = activity.Definition.Code;
			rp.ActivityDescription = activity.Description;
        	// Invoice date and number are read only when an invoice is attached. Otherwise they
        	// stay null.
        	rp.ActivityIsInvoiced = activity.Invoice != null;
			if (rp.ActivityIsInvoiced)
			{
				rp.ActivityInvoiceDate = activity.Invoice.TransDate;
				rp.ActivityInvoiceNo = activity.Invoice.Number;
			}
            return rp;
		}
        #region SupplierMatter
        
        /// <summary>
        /// Only CreateFromActivity sets this. A row from the parameterless constructor leaves it
        /// null, and every getter in this region then throws a NullReferenceException.
        /// </summary>
        internal RpMatterInfos SupplierMatter { get; set; }
        
        public int SupplierMatterMatterId
        {
            get { return SupplierMatter.MatterId; }
        }
        
        public string SupplierMatterMatterNumber
        {
            get { return SupplierMatter.MatterNumber; }
        }
        
        public DateTime? SupplierMatterOpenDate
        {
            get { return SupplierMatter.OpenDate; }
        }
        
        public DateTime? SupplierMatterEndDate
        {
            get { return SupplierMatter.EndDate; }
        }
        
        public int SupplierMatterClientId
        {
            get { return SupplierMatter.ClientId; }
        }
        
        public string SupplierMatterClientName
        {
            get { return SupplierMatter.ClientName; }
        }
        
        public string SupplierMatterClientNumber
        {
            get { return SupplierMatter.ClientNumber; }
        }
        
        public string SupplierMatterClientPhone
        {
            get { return SupplierMatter.ClientPhone; }
        }
        
        public int SupplierMatterERDId
        {
            get { return SupplierMatter.ERDId; }
        }
        
        public string SupplierMatterERDName
        {
            get { return SupplierMatter.ERDName; }
        }
        
        public int SupplierMatterERCId
        {
            get { return SupplierMatter.ERCId; }
        }
        
        public string SupplierMatterERCName
        {
            get { return SupplierMatter.ERCName; }
        }
        
        public string SupplierMatterMatterDescription
        {
            get { return SupplierMatter.MatterDescription; }
        }
        
        public string SupplierMatterMatterType
        {
            get { return SupplierMatter.MatterType; }
        }
        
        public string SupplierMatterPriceMode
        {
            get { return SupplierMatter.PriceMode; }
        }
        
        public int SupplierMatterPriceModeSystemId
        {
            get { return SupplierMatter.PriceModeSystemId; }
        }
        
        public decimal SupplierMatterFlatRateAmount
        {
            get { return SupplierMatter.FlatRateAmount; }
        }
        
        /// <summary>
        /// The state and info bureau columns in this region carry the plain Matter prefix but read
        /// SupplierMatter. The ClientMatter region has its own ClientMatter-prefixed versions.
        /// </summary>
        public string MatterMatterState
        {
            get { return SupplierMatter.MatterState; }
        }
        
        public int MatterInfoBureauId
        {
            get { return SupplierMatter.InfoBureauId; }
        }
        
        public string MatterInfoBureauIdentifiant
        {
            get { return SupplierMatter.InfoBureauIdentifiant; }
        }
        #endregion
        
        #region ClientMatter
        
        /// <summary>
        /// Holds the activity's own matter. Like SupplierMatter, it is set only by
        /// CreateFromActivity.
        /// </summary>
        internal RpMatterInfos ClientMatter { get; set; }
        
        public int ClientMatterMatterId
        {
            get { return ClientMatter.MatterId; }
        }
        
        public string ClientMatterMatterNumber
        {
            get { return ClientMatter.MatterNumber; }
        }
        
        public DateTime? ClientMatterOpenDate
        {
            get { return ClientMatter.OpenDate; }
        }
        
        public DateTime? ClientMatterEndDate
        {
            get { return ClientMatter.EndDate; }
        }
        
        public int ClientMatterClientId
        {
            get { return ClientMatter.ClientId; }
        }
        
        public string ClientMatterClientName
        {
            get { return ClientMatter.ClientName; }
        }
        
        public string ClientMatterClientNumber
        {
            get { return ClientMatter.ClientNumber; }
        }
        
        public string ClientMatterClientPhone
        {
            get { return ClientMatter.ClientPhone; }
        }
        
        public int ClientMatterERDId
        {
            get { return ClientMatter.ERDId; }
        }
        
        public string ClientMatterERDName
        {
            get { return ClientMatter.ERDName; }
        }
        
        public int ClientMatterERCId
        {
            get { return ClientMatter.ERCId; }
        }
        
        public string ClientMatterERCName
        {
            get { return ClientMatter.ERCName; }
        }
        
        public string ClientMatterMatterDescription
        {
            get { return ClientMatter.MatterDescription; }
        }
        
        public string ClientMatterMatterType
        {
            get { return ClientMatter.MatterType; }
        }
        
        public string ClientMatterPriceMode
        {
            get { return ClientMatter.PriceMode; }
        }
        
        public int ClientMatterPriceModeSystemId
        {
            get { return ClientMatter.PriceModeSystemId; }
        }
        
        public decimal ClientMatterFlatRateAmount
        {
            get { return ClientMatter.FlatRateAmount; }
        }
        
        public string ClientMatterMatterState
        {
            get { return ClientMatter.MatterState; }
        }
        
        public int ClientMatterInfoBureauId
        {
            get { return ClientMatter.InfoBureauId; }
        }
        
        public string ClientMatterInfoBureauIdentifiant
        {
            get { return ClientMatter.InfoBureauIdentifiant; }
        }
        #endregion
        public int PurchaseId { get; set; } 
		public string PurchaseTransNumber { get; set; } 
		/// <summary>
		/// A transaction without a date gives default(DateTime), not null, because this field is
		/// non-nullable.
		/// </summary>
		public DateTime PurchaseTransDate { get; set; } 
		public string PurchaseTransType { get; set; } 
		public string PurchaseReference { get; set; } 
		public string PurchaseDescription { get; set; } 
		public decimal PurchaseAmount { get; set; } 
		public string PurchaseNoGL { get; set; } 
		public decimal PurchaseBeforeTaxes { get; set; } 
		public int ActivityId { get; set; } 
		public decimal ActivityAmount { get; set; } 
		public string ActivityCode { get; set; } 
		public string ActivityDescription { get; set; } 
		public bool ActivityIsInvoiced { get; set; } 
		public DateTime? ActivityInvoiceDate { get; set; } 
		public string ActivityInvoiceNo { get; set; }   
	}
}
