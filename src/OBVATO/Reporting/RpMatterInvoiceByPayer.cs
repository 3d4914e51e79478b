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
		/// Starts the group with a single case file holding the first invoice. Like
		/// UpdateByInvoice, this keeps only this payer on the invoice.
		/// </summary>
		public RpMatterInvoiceByPayer(RpInvoicePayer payer, RpMatterInfos matter, RpBasicInvoice invoice)
		{
			Payer = payer;
			Matters = new List<RpMatterInvoices>();
			RpMatterInvoices rp = new RpMatterInvoices(matter)
        	{
        		Invoices = new List<RpBasicInvoice>(),

        	};
			rp.Invoices.Add(ForPayer(invoice));
			Matters.Add(rp);
		}

		/// <summary>
		/// A copy of the invoice whose Payers list holds only this payer's entry, so the report
		/// shows this payer's share while the invoice shared by every payer keeps all of them.
		/// </summary>
		private RpBasicInvoice ForPayer(RpBasicInvoice invoice)
		{
			return new RpBasicInvoice { InvoiceDate = invoice.InvoiceDate, InvoiceNumber = invoice.InvoiceNumber, InvoiceTotal = invoice.InvoiceTotal,
				IsSolidarityPayers = invoice.IsSolidarityPayers, Payers = invoice.Payers.Where(x => x.ActorId == Payer.ActorId).ToList() };
		}

        public void UpdateByInvoice(RpMatterInfos matter, RpBasicInvoice invoice)
        {
			invoice = ForPayer(invoice);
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
