/*
 * Builds one row per month of average file values for an office, a region and a province, each
 * taken from the FilesValues part of a benchmark result. The constructor creates the office rows.
 * Each setter then looks up a row by its formatted month string and writes its own scope field,
 * adding a row when the month is new. The three totals recompute their sums over Items on every
 * read.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpAvgMatterValue
    {
        /// <summary>
        /// Passing null or nothing yields no rows. A result without FilesValues throws before any
        /// later result is read, and rows added before that point are not kept because the object
        /// is never returned.
        /// </summary>
        public RpAvgMatterValue(IEnumerable<BenchmarkResult> results = null)
        {
            Items = new List<RpAvgMatterValueItem>();

            if (results != null && results.Any())
            {
                // Processing results in Time order means the latest result for a given month wins
                // when its row is replaced below.
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.FilesValues == null)
                        throw new Exception("Office FilesValues is null");

                    var newItem = new RpAvgMatterValueItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    newItem.OfficeValueAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.FilesValues);
                    var res = Items.FirstOrDefault(x => x.Month == newItem.Month);
                    if (res != null)
                        Items[Items.IndexOf(res)] = newItem;
                    else
                        Items.Add(newItem);
                }
            }
        }
        /// <summary>
        /// Worked example: rows with region values 2.5 and 4 and one row added only by the office
        /// give RegionValueAverageTotal 6.5.
        /// </summary>
        public double RegionValueAverageTotal => Items.Sum(x => x.RegionValueAverage);
        public double OfficeValueAverageTotal => Items.Sum(x => x.OfficeValueAverage);
        public double ProvinceValueAverageTotal => Items.Sum(x => x.ProvinceValueAverage);

        public List<RpAvgMatterValueItem> Items { get; private set; }

        /// <summary>
        /// Requires a non-null results, since Any() throws on null. It should run after the
        /// constructor if region values are to land on the office rows rather than on new ones.
        /// </summary>
        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.FilesValues == null)
                        throw new Exception("Region FilesValues is null");

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    // Months are matched as strings, so two times match only when
                    // FormatTimeToYearMonth gives the same text for both.
                    var res = Items.Where(x => x.Month == itemMonth).FirstOrDefault();
                    if (res != null)
                    {
                        res.RegionValueAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.FilesValues);
                    }
                    else
                    {
                        // A new row gets only Month and the region value. Office and province
                        // values read as 0 in the totals.
                        var newItem = new RpAvgMatterValueItem();
                        newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                        newItem.RegionValueAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.FilesValues);
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lookup-or-append merge as SetRegionResults but fills ProvinceValueAverage.
        /// Items appended here follow all existing rows.
        /// </summary>
        public void SetProvinceResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.FilesValues == null)
                        throw new Exception("Region FilesValues is null");

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    var res = Items.Where(x => x.Month == itemMonth).FirstOrDefault();
                    if (res != null)
                    {
                        res.ProvinceValueAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.FilesValues);
                    }
                    else
                    {
                        var newItem = new RpAvgMatterValueItem();
                        newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                        newItem.ProvinceValueAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.FilesValues);
                        Items.Add(newItem);
                    }
                }
            }
        }
    }
}
