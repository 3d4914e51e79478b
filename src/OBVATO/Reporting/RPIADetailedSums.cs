namespace OBVATO.Reporting
{
    /// <summary>
    /// The three totals of a detailed report: hours, outlays and fees.
    /// </summary>
    public interface RPIADetailedSums
    {
        /// <summary>
        /// Total amount of hours spent
        /// </summary>
        decimal SumTime { get; set; }
        
        /// <summary>
        /// Total outlays
        /// </summary>
        decimal SumOutlay { get; set; }
        
        /// <summary>
        /// Total honoraire
        /// </summary>
        decimal SumHonoraire { get; set; }
    }
}
