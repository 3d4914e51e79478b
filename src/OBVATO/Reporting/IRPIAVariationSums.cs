namespace OBVATO.Reporting
{
    /// <summary>
    /// Planned against entered hours and their amounts, with the variation between them and any
    /// adjustment, each as hours and as amount.
    /// </summary>
    public interface IRPIAVariationSums
    {
        /// <summary>
        /// Amount of planified hours 
        /// </summary>
        decimal PlanifiedTime { get; set; }
        
        /// <summary>
        /// Amount of entered hours 
        /// </summary>
        decimal EnteredTime { get; set; }
        
        /// <summary>
        /// Total amount
        /// </summary>
        decimal EnteredTimeAmount { get; set; }

        /// <summary>
        /// Variation between planified - entred hours 
        /// </summary>
        decimal Variation { get; set; }
        
        /// <summary>
        ///  Variation amount
        /// </summary>
        decimal VariationAmount { get; set; }
        
        /// <summary>
        /// Redressement hours 
        /// </summary>
        decimal Adjustement { get; set; }
        
        /// <summary>
        /// Redressement amount 
        /// </summary>
        decimal AdjustementAmount { get; set; }
    }
}
