/*
 * Builds a per-month recovery-time table that sets office figures beside region and province
 * figures from benchmark results. The constructor makes one row per year-month from the office
 * results. SetRegionResults and SetProvinceResults then merge their results into those rows by
 * month string, adding rows for months the office results lacked. Every figure is the value
 * BTRpBenchmark.DivideNumeratorByDenominator returns for the result's Recouvrement data, and the
 * three totals each add up one column across all rows.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpAvgRecoveryTime
    {
        /// <summary>
        /// A null or empty sequence gives an empty report. Results are sorted by Time first, so
        /// when two fall in the same month the later one replaces the earlier: figures of 30 and
        /// then 45 leave one row with 45.
        /// </summary>
        public RpAvgRecoveryTime(IEnumerable<BenchmarkResult> results = null)
        {
            this.Items = new List<RpAvgRecoveryTimeItem>();

            if (results != null && results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    // A missing Recouvrement on any result stops construction with an exception.
                    if (item.Data.Recouvrement == null)
                    {
                        throw new Exception("Office Recouvrement is null");
                    }

                    var newItem = new RpAvgRecoveryTimeItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    newItem.OfficeRecoveryTimeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Recouvrement);

                    // Matching on the formatted month before adding prevents duplicate rows for
                    // one month.
                    var elem = Items.FirstOrDefault(x => x.Month == newItem.Month);

                    if (elem != null)
                        elem.OfficeRecoveryTimeAverage = newItem.OfficeRecoveryTimeAverage;
                    else
                        Items.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Rows appear in creation order, so office months come first in ascending order and months
        /// known only from region or province results follow them.
        /// </summary>
        public List<RpAvgRecoveryTimeItem> Items { get; private set; }

        public double RegionRecoveryTimeAverageTotal
        {
            get
            {
                // Sums every row, counting a missing region figure as 0; with no rows the total is
                // 0.
                return Items.Sum(x => x.RegionRecoveryTimeAverage);
            }
        }

        public double OfficeRecoveryTimeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.OfficeRecoveryTimeAverage);
            }
        }

        public double ProvinceRecoveryTimeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.ProvinceRecoveryTimeAverage);
            }
        }

        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            // A null sequence makes Enumerable.Any throw. Calling this again replaces region
            // figures only for the months in the new results.
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.Recouvrement == null)
                    {
                        throw new Exception("Region Recouvrement is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.RegionRecoveryTimeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Recouvrement);
                    }
                    else
                    {
                        // A month absent from the office results gets a new row; its office and
                        // province figures remain 0 until set.
                        var newItem = new RpAvgRecoveryTimeItem()
                        {
                            Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time)
                        };
                        newItem.RegionRecoveryTimeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Recouvrement);
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge as SetRegionResults, applied to the province column, with the same non-null
        /// requirement.
        /// </summary>
        public void SetProvinceResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.Recouvrement == null)
                    {
                        throw new Exception("Region Recouvrement is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.ProvinceRecoveryTimeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Recouvrement);
                    }
                    else
                    {
                        var newItem = new RpAvgRecoveryTimeItem()
                        {
                            Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time)
                        };
                        newItem.ProvinceRecoveryTimeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Recouvrement);
                        Items.Add(newItem);
                    }
                }
            }
        }
    }

    public class RpAvgRecoveryTimeItem : RpBenchmark
    {
        public string Month { get; set; }
        public double OfficeRecoveryTimeAverage { get; set; }
        public double RegionRecoveryTimeAverage { get; set; }
        public double ProvinceRecoveryTimeAverage { get; set; }
    }
}
