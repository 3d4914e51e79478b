namespace OBVATO.Core.BusinessTools
{
	/// <summary>
	/// Class TrustSummary
	/// </summary>
	public class TrustSummary
	{
		/// <summary>
		/// Gets or sets the amount.
		/// </summary>
		/// <value>The amount.</value>
		public decimal Amount { get; set; }

		/// <summary>
		/// Gets or sets the fee.
		/// </summary>
		/// <value>The fee.</value>
		public decimal Fee { get; set; }

		/// <summary>
		/// Gets or sets the fee available.
		/// </summary>
		/// <value>The fee available.</value>
		public decimal FeeAvailable { get; set; }

		/// <summary>
		/// Gets or sets the settlement available.
		/// </summary>
		/// <value>The settlement available.</value>
		public decimal SettlementAvailable { get; set; }

		/// <summary>
		/// Gets or sets the settlement.
		/// </summary>
		/// <value>The settlement.</value>
		public decimal Settlement { get; set; }
	}
}
