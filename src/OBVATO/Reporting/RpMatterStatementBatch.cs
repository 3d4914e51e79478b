/*
 * Summarizes one matter's account statement for a batch run. The constructor reads the statement's
 * first client row and totals its matter rows into the balance, interest and payable amount. When
 * the statement charges interest, it nets that interest out of the balance. Matter details come
 * from a cached RpMatterInfos looked up by Id and Context and are shown as flat read-only columns.
 * Language, IsError and ErrorMessage are left for the caller to set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpMatterStatementBatch
    #region Constructors

	{
		public RpMatterStatementBatch(Matter matter, RpAccountStatement statement, bool pdf, bool jz, Context context)
		{
			// Only the first client row is used, and any further client rows in the statement are
			// ignored.
			RpAccountStatementClientRow client = statement.Clients.FirstOrDefault();
            // Only matter.Id is read from the Matter argument. The details come from the cache for
            // that Id in the given context.
            Matter = RpMatterInfos.CreateWithCache(matter.Id, context);
            // With no client row or a null Matters list, Balance, CalculatedInterest and
            // PayableMnt all stay 0.
            if (client != null && client.Matters != null)
            {
            	Balance = client.Matters.Sum(x => x.TotalBalance);
				CalculatedInterest = client.Matters.Sum(x => x.CalculatedInterest);
				// PayableMnt is the same sum as Balance, but it is not reduced by interest below.
				PayableMnt = client.Matters.Sum(x => x.TotalBalance);
            }
			InterestCharged = statement.OptionsChargeInterest;
			// When interest is charged, Balance drops by the interest while PayableMnt keeps it.
			// Balances of 1000 and 200 with interest of 30 give PayableMnt 1200 and Balance 1170;
			// without interest, both stay 1200.
			if (InterestCharged)
			{
				Balance -= CalculatedInterest;
			}
            StatementMessage = statement.OptionsStatementMessage;
            // The pdf and jz arguments are stored unchanged as CopySaved and JZShared.
            CopySaved = pdf;
			JZShared = jz;
		}
		#endregion
        
        #region Matter
        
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
        #endregion
		public decimal Balance { get; set; } 
		public decimal CalculatedInterest { get; set; } 
		public decimal PayableMnt { get; set; } 
		public bool InterestCharged { get; set; } 
		public string StatementMessage { get; set; } 
		public bool CopySaved { get; set; } 
		public string Language { get; set; } 
		public bool IsError { get; set; } 
		public string ErrorMessage { get; set; }  
		public bool JZShared { get; set; }   
	}
}
