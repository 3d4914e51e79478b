using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
	/// <summary>
	/// One report row per payer, with the payer's invoices grouped by case file under it.
	/// </summary>
	public class RpMatterInvoiceByPayer
    #region Constructors

	{
		/// <summary>
		/// Starts the group with a single case file holding the first invoice. Unlike
		/// UpdateByInvoice, this does not narrow the invoice's Payers list.
		/// </summary>
		public RpMatterInvoiceByPayer(RpInvoicePayer payer, RpMatterInfos matter, RpBasicInvoice invoice)
		{
			Payer = payer;
			Matters = new List<RpMatterInvoices>();
			RpMatterInvoices rp = new RpMatterInvoices(matter)
        	{
        		Invoices = new List<RpBasicInvoice>(),

        	};
			rp.Invoices.Add(invoice);
			Matters.Add(rp);
		}

        public void UpdateByInvoice(RpMatterInfos matter, RpBasicInvoice invoice)
        {
			// Keeps only this payer's entry on the invoice so the report shows this payer's share.
			// This replaces the Payers list on the shared invoice object.
			invoice.Payers = invoice.Payers.Where(x => x.ActorId == Payer.ActorId).ToList();
            // Groups by MatterId. A second invoice for the same file joins the existing group
            // instead of adding a new one.
            RpMatterInvoices rp = Matters.FirstOrDefault(x => x.MatterMatterId == matter.MatterId);
			if (rp != null)
			{
				rp.Invoices.Add(invoice);
			}
			else
			{
				rp = new RpMatterInvoices(matter)
				{
					Invoices = new List<RpBasicInvoice>(),

				};
				rp.Invoices.Add(invoice);
				Matters.Add(rp);
			}
        }

		/// <summary>
		/// The parameterless form leaves Payer and Matters null, and every payer property below
		/// reads through Payer.
		/// </summary>
		public RpMatterInvoiceByPayer()
		{
		}
		#endregion

		#region Payer

		/// <summary>
		/// Every public payer property below reads through this reference and throws if it is null.
		/// </summary>
		internal RpInvoicePayer Payer { get; set; }
        
        public string ActorName
        {
            get { return Payer.ActorName; }
        }
        
        public string RepondantName
        {
            get { return Payer.RepondantName; }
        }
        
        public string RepondantWithTitle
        {
            get { return Payer.RepondantWithTitle; }
        }
        
        public bool IncludeInHeader
        {
            get { return Payer.IncludeInHeader; }
        }
        
        public decimal? PayAmount
        {
            get { return Payer.PayAmount; }
        }
        
        public decimal? PayPercent
        {
            get { return Payer.PayPercent; }
        }
        
        public decimal Amount
        {
            get { return Payer.Amount; }
        }  
              
		#endregion
        
        public List<RpMatterInvoices> Matters { get; set; }
	}
}
