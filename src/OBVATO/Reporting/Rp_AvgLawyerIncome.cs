/*
 * Builds a per-month income table with office, region and province columns from benchmark results.
 * The constructor seeds one row per year-month from the office results, taken in Time order.
 * SetRegionResults and SetProvinceResults then write their column into the row whose month string
 * matches, and add a row for a month not seen before. Values come from
 * BTRpBenchmark.DivideNumeratorByDenominator applied to each result's Income data, and each total
 * property sums one column.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpAvgLawyerIncome
    {
        /// <summary>
        /// Without results the report starts empty. With two results in one month, say values of 50
        /// earlier and 70 later, the ascending Time order means the row keeps 70.
        /// </summary>
        public RpAvgLawyerIncome(IEnumerable<BenchmarkResult> results = null)
        {
            this.Items = new List<RpAvgLawyerIncomeItem>();

            if (results != null && results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    // A single result that lacks Income data throws, and the report is not built.
                    if (item.Data.Income == null)
                    {
                        throw new Exception("Office Income is null");
                    }

                    var newItem = new RpAvgLawyerIncomeItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    newItem.OfficeIncomeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Income);

                    // Looking up the month before adding keeps at most one row per month string.
                    var elem = Items.FirstOrDefault(x => x.Month == newItem.Month);

                    if (elem != null)
                        elem.OfficeIncomeAverage = newItem.OfficeIncomeAverage;
                    else
                        Items.Add(newItem);
                }
            }
        }

        /// <summary>
        /// This class only appends to the list, so months first seen in region or province results
        /// come after the office months.
        /// </summary>
        public List<RpAvgLawyerIncomeItem> Items { get; private set; }

        public double RegionIncomeAverageTotal
        {
            get
            {
                // Rows lacking a region value count as 0, and an empty list sums to 0.
                return Items.Sum(x => x.RegionIncomeAverage);
            }
        }

        public double OfficeIncomeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.OfficeIncomeAverage);
            }
        }

        public double ProvinceIncomeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.ProvinceIncomeAverage);
            }
        }

        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            // Enumerable.Any throws on a null sequence, so callers must pass at least an empty
            // one, and an empty one changes nothing.
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.Income == null)
                    {
                        throw new Exception("Region Income is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.RegionIncomeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Income);
                    }
                    else
                    {
                        // The month is formatted with the same helper as the lookup key, so later
                        // calls find this row; its office and province columns start at 0.
                        var newItem = new RpAvgLawyerIncomeItem()
                        {
                            Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time)
                        };
                        newItem.RegionIncomeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Income);
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the province column with the same merge rules as SetRegionResults.
        /// </summary>
        public void SetProvinceResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.Income == null)
                    {
                        throw new Exception("Region Income is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.ProvinceIncomeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Income);
                    }
                    else
                    {
                        var newItem = new RpAvgLawyerIncomeItem()
                        {
                            Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time)
                        };
                        newItem.ProvinceIncomeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Income);
                        Items.Add(newItem);
                    }
                }
            }
        }
    }

    public class RpAvgLawyerIncomeItem : RpBenchmark
    {
        public string Month { get; set; }
        public double OfficeIncomeAverage { get; set; }
        public double RegionIncomeAverage { get; set; }
        public double ProvinceIncomeAverage { get; set; }
    }
}
