/*
 * Builds a per-month table of opened files per lawyer for the office, its region and its province
 * from benchmark results. The constructor creates one row per year-month from the office results.
 * SetRegionResults and SetProvinceResults then fill their column in the matching row, or append a
 * row for a new month. All three paths share ComputeOpenedFileAverage, which works on each
 * result's DiffOpenedFiles data, so a zero lawyer count gives 0 in every column. The total
 * properties sum one column over all rows.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpOpenedMattersByLawer
    {
        /// <summary>
        /// A null or empty sequence leaves Items empty. Sorting by Time makes the latest result of
        /// a month win: 4.0 and then 5.5 in one month leave a single row holding 5.5.
        /// </summary>
        public RpOpenedMattersByLawer(IEnumerable<BenchmarkResult> results = null)
        {
            this.Items = new List<RpOpenedMattersByLawyerItem>();

            if (results != null && results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    // A result without DiffOpenedFiles data stops construction, and no report
                    // object is produced.
                    if (item.Data.DiffOpenedFiles == null)
                    {
                        throw new Exception("Office cum_opened_files is null");
                    }

                    var newItem = new RpOpenedMattersByLawyerItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    // The average keeps its fractional part; a month with no lawyers shows 0.
                    newItem.OfficeOpenedFilesPerLawyerAverage = ComputeOpenedFileAverage(item);

                    // Exact string matching on the month keeps at most one row per month, and the
                    // region and province merges check the same way.
                    var elem = Items.FirstOrDefault(x => x.Month == newItem.Month);

                    if (elem != null)
                        elem.OfficeOpenedFilesPerLawyerAverage = newItem.OfficeOpenedFilesPerLawyerAverage;
                    else
                        Items.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Divides opened files by number of lawyers, keeping the fraction: 7 files and 2 lawyers
        /// give 3.5. A lawyer count of 0 gives 0.
        /// </summary>
        private double ComputeOpenedFileAverage(BenchmarkResult item)
        {
            var lawyers = item.Data.DiffOpenedFiles.NumberOfLawyer;
            // The numerator is cast to double before dividing, so the division is done in floating
            // point; if both counts are integers, removing the cast would turn 7 / 2 into 3
            // instead of 3.5. Checking for zero first avoids dividing by zero.
            return lawyers == 0 ? 0 : (double)item.Data.DiffOpenedFiles.OpenedFiles / lawyers;
        }

        /// <summary>
        /// Rows are in creation order: office months ascending, then months that only region or
        /// province results supplied.
        /// </summary>
        public List<RpOpenedMattersByLawyerItem> Items { get; private set; }

        public double RegionOpenedFilesPerLawyerAverageTotal
        {
            get
            {
                // Missing region values count as 0, and an empty list sums to 0.
                return Items.Sum(x => x.RegionOpenedFilesPerLawyerAverage);
            }
        }

        public double OfficeOpenedFilesPerLawyerAverageTotal
        {
            get
            {
                return Items.Sum(x => x.OfficeOpenedFilesPerLawyerAverage);
            }
        }

        public double ProvinceOpenedFilesPerLawyerAverageTotal
        {
            get
            {
                return Items.Sum(x => x.ProvinceOpenedFilesPerLawyerAverage);
            }
        }

        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            // The sequence must not be null, because Enumerable.Any throws on null. Repeated calls
            // overwrite region values only for the months given.
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.DiffOpenedFiles == null)
                    {
                        throw new Exception("Region cum_opened_files is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        // Region values use the same division as office values, so a region month
                        // with 0 lawyers also shows 0.
                        elem.RegionOpenedFilesPerLawyerAverage = ComputeOpenedFileAverage(item);
                    }
                    else
                    {
                        // A month missing from the office results gets a new row, and its office
                        // and province columns keep the double default of 0.
                        var newItem = new RpOpenedMattersByLawyerItem() { Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time) };
                        newItem.RegionOpenedFilesPerLawyerAverage = ComputeOpenedFileAverage(item);
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SetRegionResults but writes the province column; a null sequence also throws
        /// here.
        /// </summary>
        public void SetProvinceResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.DiffOpenedFiles == null)
                    {
                        throw new Exception("Region cum_opened_files is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.ProvinceOpenedFilesPerLawyerAverage = ComputeOpenedFileAverage(item);
                    }
                    else
                    {
                        var newItem = new RpOpenedMattersByLawyerItem() { Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time) };
                        newItem.ProvinceOpenedFilesPerLawyerAverage = ComputeOpenedFileAverage(item);
                        Items.Add(newItem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Row of the opened-files report. The per-lawyer averages are stored as double.
    /// </summary>
    public class RpOpenedMattersByLawyerItem : RpBenchmark
    {
        /// <summary>
        /// Holds the key text from BTRpBenchmark.FormatTimeToYearMonth, and rows are matched on it
        /// by exact equality.
        /// </summary>
        public string Month { get; set; }
        /// <summary>
        /// Each column stays 0 until its own set of results covers this month.
        /// </summary>
        public double OfficeOpenedFilesPerLawyerAverage { get; set; }
        public double RegionOpenedFilesPerLawyerAverage { get; set; }
        public double ProvinceOpenedFilesPerLawyerAverage { get; set; }
    }
}
