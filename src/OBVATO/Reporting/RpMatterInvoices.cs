/*
 * Groups a list of basic invoices under one matter. The matter's details are shown as flat
 * read-only columns that read through the RpMatterInfos given at construction. The invoice list is
 * a plain settable property that the constructor leaves null, so a builder must assign it before
 * adding invoices.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
	public class RpMatterInvoices
    #region Constructors

	{
		/// <summary>
		/// Stores the given infos as is. A null argument is not rejected here, and it would make
		/// every Matter getter throw.
		/// </summary>
		public RpMatterInvoices(RpMatterInfos infos)
		{
            Matter = infos;
		}
		#endregion
        
        #region Matter
        
        /// <summary>
        /// The internal setter lets code in the assembly swap the matter after construction, which
        /// changes every column below at once.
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
        
        /// <summary>
        /// This class has no notes column, unlike the aging row and statement batch wrappers.
        /// </summary>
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
        /// Invoices stay in the order they were added. Nothing here sorts them or removes
        /// duplicates.
        /// </summary>
        public List<RpBasicInvoice> Invoices { get; set; }        
	}
}
