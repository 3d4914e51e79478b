/*
 * Builds one row per month of average-age figures for an office, a region and a province, each
 * taken from the Agemoyen part of a benchmark result. The constructor seeds rows with office
 * values. SetRegionResults and SetProvinceResults then fill their own field on the row whose month
 * string matches the formatted result time, or append a new row. Fields that no call has set stay
 * at 0, and the totals sum whatever rows exist when they are read.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpAvgMatterAge
    {
        /// <summary>
        /// A null or empty results gives an empty Items list. Any result whose Agemoyen is null
        /// aborts construction with an exception.
        /// </summary>
        public RpAvgMatterAge(IEnumerable<BenchmarkResult> results = null)
        {
            Items = new List<RpAvgMatterAgeItem>();

            if (results != null && results.Any())
            {
                // Results are sorted by Time, so when two of them format to the same month, the
                // later one is handled last and its row replaces the earlier one.
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.Agemoyen == null)
                        throw new Exception("Office Agemoyen is null");

                    var newItem = new RpAvgMatterAgeItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    newItem.OfficeAgeAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.Agemoyen);
                    // Replacing the whole row loses nothing here, because construction sets only
                    // Month and the office field.
                    var res = Items.FirstOrDefault(x => x.Month == newItem.Month);
                    if (res != null)
                        Items[Items.IndexOf(res)] = newItem;
                    else
                        Items.Add(newItem);
                }
            }
        }

        public List<RpAvgMatterAgeItem> Items { get; private set; }

        /// <summary>
        /// Each total adds the field across every row; a row that has no value for a scope adds 0.
        /// </summary>
        public double RegionAgeAverageTotal => Items.Sum(x => x.RegionAgeAverage);
        public double OfficeAgeAverageTotal => Items.Sum(x => x.OfficeAgeAverage);
        public double ProvinceAgeAverageTotal => Items.Sum(x => x.ProvinceAgeAverage);

        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            // Unlike the constructor, this needs a non-null results, because Any() throws on a
            // null source. An empty sequence leaves Items unchanged.
            if (results.Any())
            {
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.Agemoyen == null)
                        throw new Exception("Region Agemoyen is null");

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    var res = Items.Where(x => x.Month == itemMonth).FirstOrDefault();
                    if (res != null)
                    {
                        res.RegionAgeAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.Agemoyen);
                    }
                    else
                    {
                        // A month missing from the existing rows is appended at the end of Items.
                        // Its office and province fields stay 0 until something sets them.
                        var newItem = new RpAvgMatterAgeItem();
                        newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                        newItem.RegionAgeAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.Agemoyen);
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the same way as SetRegionResults but writes the province field. A repeated month
        /// overwrites the value set earlier in the loop.
        /// </summary>
        public void SetProvinceResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var benchmarkResult in results.OrderBy(x => x.Time))
                {
                    if (benchmarkResult.Data.Agemoyen == null)
                        throw new Exception("Region Agemoyen is null");

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                    var res = Items.Where(x => x.Month == itemMonth).FirstOrDefault();
                    if (res != null)
                    {
                        res.ProvinceAgeAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.Agemoyen);
                    }
                    else
                    {
                        var newItem = new RpAvgMatterAgeItem();
                        newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(benchmarkResult.Time);
                        newItem.ProvinceAgeAverage = BTRpBenchmark.DivideNumeratorByDenominator(benchmarkResult.Data.Agemoyen);
                        Items.Add(newItem);
                    }
                }
            }
        }
    }
}
