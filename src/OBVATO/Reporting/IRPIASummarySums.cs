namespace OBVATO.Reporting
{
    /// <summary>
    /// Activity count, hour totals by category, fees and outlays for a summary report; the activity
    /// count is an integer, every other total is decimal.
    /// </summary>
    public interface IRPIASummarySums
    {
        /// <summary>
        /// Number of activities
        /// </summary>
        int SumActivity { get; set; }

        /// <summary>
        /// Amount of chargeable hours 
        /// </summary>
        decimal SumInvoicableTime { get; set; }

        /// <summary>
        /// Amount of non chargeable hours 
        /// </summary>
        decimal SumNotInvoicableTime { get; set; }

        /// <summary>
        /// Amount of Pro Bono hours
        /// </summary>
        decimal SumProBonoTime { get; set; }
        
        /// <summary>
        /// Total amount of hours spent
        /// </summary>
        decimal SumTime { get; set; }
        /// <summary>
        /// Fee totals split by how the matter is billed, hourly rate or flat rate.
        /// </summary>
        decimal SumHonoraireHourlyRateMatter { get; set; }
        decimal SumHonoraireFlatRateMatter { get; set; }
        /// <summary>
        /// Total honoraire
        /// </summary>
        decimal SumHonoraire { get; set; }
        
        /// <summary>
        /// Total outlays
        /// </summary>
        decimal SumOutlay { get; set; }
    }
}
