/*
 * Models one matter's row in an accounts-receivable aging report. The constructor wraps the given
 * Matter in an RpMatterInfos, and every Matter-prefixed property reads straight through that
 * wrapper, so the row shows flat read-only matter columns. The ten Aging_ buckets, their total,
 * the credit figures and the last payment and invoice dates are plain settable values filled in by
 * whoever builds the row. Only AgingIsEmpty is computed, and it uses the buckets alone. Other row
 * types in the document derive from this class.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpARMatterAgingItem
    #region Constructors

	{
		/// <summary>
		/// Builds the matter wrapper once here. All Matter-prefixed getters read that instance, so
		/// it must be set before any of them is used.
		/// </summary>
		public RpARMatterAgingItem(Matter matter)
		{
            Matter = new RpMatterInfos(matter);
		}
		#endregion
        
        #region Matter
        
        /// <summary>
        /// Internal, so outside the assembly only the flattened Matter-prefixed columns are
        /// visible. Code inside the assembly can still replace the wrapper after construction.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        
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
        #endregion
        /// <summary>
        /// Ten separate amount buckets, each set by the caller. Nothing here ties a bucket number
        /// to a date range.
        /// </summary>
        public decimal Aging_0 { get; set; } 
		public decimal Aging_1 { get; set; } 
		public decimal Aging_2 { get; set; } 
		public decimal Aging_3 { get; set; } 
		public decimal Aging_4 { get; set; } 
		public decimal Aging_5 { get; set; } 
		public decimal Aging_6 { get; set; } 
		public decimal Aging_7 { get; set; } 
		public decimal Aging_8 { get; set; } 
		public decimal Aging_9 { get; set; } 
		/// <summary>
		/// Set independently of the buckets: nothing here sums Aging_0 to Aging_9 into it, and
		/// AgingIsEmpty does not look at it.
		/// </summary>
		public decimal AgingTotal { get; set; } 
		/// <summary>
		/// True only when all ten buckets pass AmountIsZero. One nonzero bucket, say Aging_3 =
		/// 12.50, makes it false even if every other bucket is zero.
		/// </summary>
		public bool AgingIsEmpty
        {
        	get { return Aging_0.AmountIsZero() && Aging_1.AmountIsZero() && Aging_2.AmountIsZero()
        		&& Aging_3.AmountIsZero() && Aging_4.AmountIsZero() && Aging_5.AmountIsZero()
				&& Aging_6.AmountIsZero() && Aging_7.AmountIsZero() && Aging_8.AmountIsZero()
				&& Aging_9.AmountIsZero(); }
        }   
		/// <summary>
		/// The credit and date fields are plain values with no link to each other. HasCreditLimit
		/// does not gate CreditLimit, which keeps whatever is set.
		/// </summary>
		public bool HasCreditLimit { get; set; } 
		public decimal CreditLimit { get; set; } 
		public decimal CreditUsed { get; set; } 
		public decimal ProvBadDebt { get; set; } 
		public decimal AdvanceFee { get; set; } 
		public DateTime? LastPay { get; set; } 
		public DateTime? LastInvoice { get; set; }   
	}
}
