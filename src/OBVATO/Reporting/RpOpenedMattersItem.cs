/*
 * Holds one month's row of file counts for an office, a region and a province, keyed by a month
 * string. Every count is 0 until a merge sets it.
 */
namespace OBVATO.Reporting
{
    public class RpOpenedMattersItem : Data.Utils.RpBenchmark
    {
        public string Month { get; set; }
        /// <summary>
        /// The four counts in each scope come from the OpenedFiles, ClosedFiles, TotalFiles and
        /// NewlyOpenedFiles fields of a DiffOpenedFiles object.
        /// </summary>
        public double OfficeOpenedFiles { get; set; }
        public double OfficeClosedFiles { get; set; }
        public double OfficeTotalFiles { get; set; }
        public double OfficeNewlyOpenedFiles { get; set; }
        public double RegionOpenedFiles { get; set; }
        public double RegionClosedFiles { get; set; }
        public double RegionTotalFiles { get; set; }
        public double RegionNewlyOpenedFiles { get; set; }
        public double ProvinceOpenedFiles { get; set; }
        public double ProvinceClosedFiles { get; set; }
        public double ProvinceTotalFiles { get; set; }
        public double ProvinceNewlyOpenedFiles { get; set; }
    }
}
