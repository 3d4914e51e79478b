/*
 * Holds one month's row of office, region and province average values, keyed by month string.
 */
namespace OBVATO.Reporting
{
    public class RpAvgMatterValueItem : Data.Utils.RpBenchmark
    {
        public string Month { get; set; }
        public double OfficeValueAverage { get; set; }
        public double RegionValueAverage { get; set; }
        public double ProvinceValueAverage { get; set; }
    }
}
