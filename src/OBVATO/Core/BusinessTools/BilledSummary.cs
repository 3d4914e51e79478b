using OBVATO.Core.MetaData;
using System.Collections.Generic;

namespace OBVATO.Core.BusinessTools
{
	/// <summary>
	/// Class BilledSummary
	/// </summary>
	public class BilledSummary
	{
		/// <summary>
		/// Gets or sets the legal outlay.
		/// </summary>
		/// <value>The legal outlay.</value>
		public decimal LegalOutlay { get; set; }

		/// <summary>
		/// Gets or sets the outlay.
		/// </summary>
		/// <value>The outlay.</value>
		public decimal Outlay { get; set; }

		/// <summary>
		/// Gets or sets the legal fee.
		/// </summary>
		/// <value>The legal fee.</value>
		public decimal LegalFee { get; set; }

		/// <summary>
		/// Gets or sets the fee.
		/// </summary>
		/// <value>The fee.</value>
		public decimal Fee { get; set; }

		/// <summary>
		/// Gets or sets the taxes.
		/// </summary>
		/// <value>The taxes.</value>
		public IEnumerable<TaxDetails> Taxes { get; set; }

		/// <summary>
		/// Gets or sets the total.
		/// </summary>
		/// <value>The total.</value>
		public decimal Total { get; set; }

		/// <summary>
		/// Gets or sets the interest.
		/// </summary>
		/// <value>The interest.</value>
		public decimal Interest { get; set; }

		/// <summary>
		/// Gets or sets the received payment.
		/// </summary>
		/// <value>The received payment.</value>
		public decimal ReceivedPayment { get; set; }

		/// <summary>
		/// Gets or sets the credit note.
		/// </summary>
		/// <value>The credit note.</value>
		public decimal CreditNote { get; set; }
		
		/// <summary>
		/// Gets or sets the radiation.
		/// </summary>
		/// <value>The radiation.</value>
		public decimal Radiation { get; set; }

		/// <summary>
		/// Gets or sets the provision.
		/// </summary>
		/// <value>The provision.</value>
		public decimal Provision { get; set; }

		/// <summary>
		/// Gets or sets the available for provision.
		/// </summary>
		/// <value>The available for provision.</value>
		public decimal AvailableForProvision { get; set; }

		/// <summary>
		/// Gets or sets the balance.
		/// </summary>
		/// <value>The balance.</value>
		public decimal Balance { get; set; }

		/// <summary>
		/// Gets or sets the refund.
		/// </summary>
		/// <value>The refund.</value>
		public decimal Refund { get; set; }

		/// <summary>
		/// Gets or sets the payment.
		/// </summary>
		/// <value>The payment.</value>
		public decimal Payment { get; set; }

		/// <summary>
		/// Gets or sets the NSF.
		/// </summary>
		/// <value>The NSF.</value>
		public decimal NSF { get; set; }
	}
}
