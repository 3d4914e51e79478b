namespace OBVATO.Core.BusinessTools
{
	/// <summary>
	/// Class TecSummary
	/// </summary>
	public class TecSummary
	{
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
		/// Gets or sets the total.
		/// </summary>
		/// <value>The total.</value>
		public decimal Total { get; set; }
	}
}
