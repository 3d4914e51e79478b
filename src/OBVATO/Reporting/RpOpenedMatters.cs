/*
 * Builds one row per month of file counts for an office, a region and a province, each copied from
 * the DiffOpenedFiles part of a benchmark result. Each row carries four counts per scope: opened,
 * newly opened, closed and total. The constructor seeds office counts, and SetRegionResults and
 * SetProvinceResults merge their counts onto rows matched by formatted month string, appending
 * rows for months not yet present. The three totals add up only the opened-files count of each
 * scope.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpOpenedMatters 
    {
        /// <summary>
        /// Rows appear in the order they were first added: the constructor's rows in time order,
        /// then any rows appended by the setters.
        /// </summary>
        public List<RpOpenedMattersItem> Items { get; private set; }

        /// <summary>
        /// Each total is a plain sum of that scope's opened-files count over all rows. Rows missing
        /// that scope count as 0, and nothing is divided, so no average is taken.
        /// </summary>
        public double RegionOpenedMattersAverageTotal => Items.Sum(x => x.RegionOpenedFiles);
        public double OfficeOpenedMattersAverageTotal => Items.Sum(x => x.OfficeOpenedFiles);
        public double ProvinceOpenedMattersAverageTotal => Items.Sum(x => x.ProvinceOpenedFiles);

        /// <summary>
        /// A null or empty results leaves Items empty. A result with null DiffOpenedFiles throws an
        /// exception.
        /// </summary>
        public RpOpenedMatters(IEnumerable<BenchmarkResult> results = null)
        {
            Items = new List<RpOpenedMattersItem>();

            if (results != null && results.Any())
            {
                // Time ordering makes the last result of a month the one kept, because a duplicate
                // month replaces the earlier row in place and keeps its position in the list.
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.DiffOpenedFiles == null)
                        throw new Exception("Office DiffOpenedFiles is null");

                    var newItem = new RpOpenedMattersItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    // All four office counts come from the same DiffOpenedFiles object and are
                    // stored as they are, without any arithmetic between them.
                    var d = benchmarkResult.Data.DiffOpenedFiles;
                    newItem.OfficeOpenedFiles = d.OpenedFiles;
                    newItem.OfficeNewlyOpenedFiles = d.NewlyOpenedFiles;
                    newItem.OfficeClosedFiles = d.ClosedFiles;
                    newItem.OfficeTotalFiles = d.TotalFiles;
                    var res = Items.FirstOrDefault(x => x.Month == newItem.Month);
                    if (res != null)
                        Items[Items.IndexOf(res)] = newItem;
                    else
                        Items.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Requires a non-null results, because Any() throws on null. When a month already has a
        /// row, all four region counts on it are overwritten.
        /// </summary>
        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.DiffOpenedFiles == null)
                        throw new Exception("Region DiffOpenedFiles is null");

                    var d = benchmarkResult.Data.DiffOpenedFiles;
                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    // The lookup scans Items linearly for each result, so merging n results into m
                    // rows costs about n times m string comparisons.
                    var res = Items.Where(x => x.Month == itemMonth).FirstOrDefault();
                    if (res != null)
                    {
                        res.RegionOpenedFiles = d.OpenedFiles;
                        res.RegionNewlyOpenedFiles = d.NewlyOpenedFiles;
                        res.RegionClosedFiles = d.ClosedFiles;
                        res.RegionTotalFiles = d.TotalFiles;
                    }
                    else
                    {
                        // A month not present yet gets a fresh row holding only region counts. Its
                        // office and province counts stay 0, and it is appended after existing
                        // rows.
                        var newItem = new RpOpenedMattersItem();
                        newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                        newItem.RegionOpenedFiles = d.OpenedFiles;
                        newItem.RegionNewlyOpenedFiles = d.NewlyOpenedFiles;
                        newItem.RegionClosedFiles = d.ClosedFiles;
                        newItem.RegionTotalFiles = d.TotalFiles;
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Merges province counts the same way SetRegionResults merges region counts. It can run
        /// before or after SetRegionResults, since each writes only its own fields.
        /// </summary>
        public void SetProvinceResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.DiffOpenedFiles == null)
                        throw new Exception("Region DiffOpenedFiles is null");

                    var d = benchmarkResult.Data.DiffOpenedFiles;
                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    var res = Items.Where(x => x.Month == itemMonth).FirstOrDefault();
                    if (res != null)
                    {
                        res.ProvinceOpenedFiles = d.OpenedFiles;
                        res.ProvinceNewlyOpenedFiles = d.NewlyOpenedFiles;
                        res.ProvinceClosedFiles = d.ClosedFiles;
                        res.ProvinceTotalFiles = d.TotalFiles;
                    }
                    else
                    {
                        // Rows created here carry only province counts. If a later call sees the
                        // same month, it fills its own fields on this row.
                        var newItem = new RpOpenedMattersItem();
                        newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                        newItem.ProvinceOpenedFiles = d.OpenedFiles;
                        newItem.ProvinceNewlyOpenedFiles = d.NewlyOpenedFiles;
                        newItem.ProvinceClosedFiles = d.ClosedFiles;
                        newItem.ProvinceTotalFiles = d.TotalFiles;
                        Items.Add(newItem);
                    }
                }
            }
        }
    }
}
