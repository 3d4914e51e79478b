/*
 * Builds a per-month fee table that compares office, region and province values taken from
 * benchmark results. The constructor creates one row per year-month from the office results.
 * SetRegionResults and SetProvinceResult then fill the region or province value of the row with
 * the same month, and append a row when none exists. Each value is what
 * BTRpBenchmark.DivideNumeratorByDenominator returns for the result's Honoraires data, and each
 * total sums one column over all rows.
 */
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpAvgLawyerFee
    {
        /// <summary>
        /// Null or empty input leaves Items empty. Results are taken in ascending Time order, so
        /// the latest result of a month wins: office values 100 and then 120 in the same month
        /// leave a single row holding 120.
        /// </summary>
        public RpAvgLawyerFee(IEnumerable<BenchmarkResult> results = null)
        {
            this.Items = new List<RpAvgLawyerFeeItem>();

            if (results != null && results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    // A single result without Honoraires data makes construction fail, so no
                    // partial report is returned.
                    if (item.Data.Honoraires == null)
                    {
                        throw new Exception("Office Honoraires is null");
                    }

                    var newItem = new RpAvgLawyerFeeItem();
                    newItem.Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    newItem.OfficeFeeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Honoraires);

                    // Months match by exact string equality, and every method checks before
                    // appending, so each month string appears in at most one row.
                    var elem = Items.FirstOrDefault(x => x.Month == newItem.Month);

                    if (elem != null)
                        elem.OfficeFeeAverage = newItem.OfficeFeeAverage;
                    else
                        Items.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Rows keep the order they were created in: office months ascending, then months seen only
        /// in region or province results, so the whole list need not be sorted by month.
        /// </summary>
        public List<RpAvgLawyerFeeItem> Items { get; private set; }

        /// <summary>
        /// A row that never received a region value adds 0, and an empty list gives 0.
        /// </summary>
        public double RegionFeeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.RegionFeeAverage);
            }
        }

        public double OfficeFeeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.OfficeFeeAverage);
            }
        }

        public double ProvinceFeeAverageTotal
        {
            get
            {
                return Items.Sum(x => x.ProvinceFeeAverage);
            }
        }

        /// <summary>
        /// Results must not be null, because Enumerable.Any throws on a null sequence. A second
        /// call overwrites region values only for the months it contains.
        /// </summary>
        public void SetRegionResults(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.Honoraires == null)
                    {
                        throw new Exception("Region Honoraires is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.RegionFeeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Honoraires);
                    }
                    else
                    {
                        // The new row's office and province values stay at the double default of 0
                        // unless a later call fills them.
                        var newItem = new RpAvgLawyerFeeItem()
                        {
                            Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time)
                        };

                        newItem.RegionFeeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Honoraires);
                        Items.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as SetRegionResults but writes the province column; a null sequence
        /// also throws here.
        /// </summary>
        public void SetProvinceResult(IEnumerable<BenchmarkResult> results)
        {
            if (results.Any())
            {
                foreach (var item in results.OrderBy(x => x.Time))
                {
                    if (item.Data.Honoraires == null)
                    {
                        throw new Exception("Region Honoraires is null");
                    }

                    var itemMonth = BTRpBenchmark.FormatTimeToYearMonth(item.Time);
                    var elem = Items.Where(x => x.Month == itemMonth).FirstOrDefault();

                    if (elem != null)
                    {
                        elem.ProvinceFeeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Honoraires);
                    }
                    else
                    {
                        var newItem = new RpAvgLawyerFeeItem()
                        {
                            Month = BTRpBenchmark.FormatTimeToYearMonth(item.Time)
                        };

                        newItem.ProvinceFeeAverage = BTRpBenchmark.DivideNumeratorByDenominator(item.Data.Honoraires);
                        Items.Add(newItem);
                    }
                }
            }
        }
    }

    public class RpAvgLawyerFeeItem : RpBenchmark
    {
        public string Month { get; set; }
        public double OfficeFeeAverage { get; set; }
        public double RegionFeeAverage { get; set; }
        public double ProvinceFeeAverage { get; set; }
    }
}
