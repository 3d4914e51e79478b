/*
 * Holds one month's row: the month key string plus office, region and province averages, each 0
 * until set.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;

namespace OBVATO.Reporting
{
    public class RpAvgMatterAgeItem : Data.Utils.RpBenchmark
    {
        public string Month { get; set; }
        public double OfficeAgeAverage { get; set; }
        public double RegionAgeAverage { get; set; }
        public double ProvinceAgeAverage { get; set; }
    }
}
