namespace OBVATO.Reporting
{
	/// <summary>
	/// Time and cost totals for a matter, split between chargeable and non-chargeable hours, with
	/// the firm's share and the margin derived from them.
	/// </summary>
	public interface IRPIACostingSums
	{
		/// <summary>
		/// Non chargeable hours (not biefable)
		/// </summary>
		decimal TimeNonFacturable { get; set; }
		
		/// <summary>
		/// Chargeable hours (billable time) 
		/// </summary>
		decimal TimeFacturable { get; set; }
		
		/// <summary>
		/// Total time spent
		/// </summary>
		decimal TotalTime { get; set; }
		
		/// <summary>
		/// Le cout pour le temps non facturable
		/// Non chargeable hours amount 
		/// </summary>
		decimal CostingTimeNonFacturable { get; set; }
		
		/// <summary>
		/// Le cout pour le temps facturable
		/// Chargeable hours amount
		/// </summary>
		decimal CostingTimeFacturable { get; set; }
		
		/// <summary>
		/// Le cout total. 
		/// Total costing amount
		/// </summary>
		decimal CostingHonoraire { get; set; }
		
		/// <summary>
		/// Ce qu'il reste pour le cabinet.
		/// </summary>
		decimal SellerFacturable { get; set; }
		
		/// <summary>
		/// La marge pour le dossier. 
		/// </summary>
		decimal ProfitMargin { get; set; }
	}
}
