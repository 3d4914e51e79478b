/*
 * Splits the base report's time statistics by calendar month. Each time row is grouped by matter,
 * employee, billable flag, price mode and a month code, so one matter and employee get a separate
 * total for each month. Paging, the subtitle and employee filtering come unchanged from the base
 * FetchData, which calls this AddData override for every fetched row.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Search;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing;
using Stimulsoft.Report;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
    {
    public class TimeStatMonthlyReport : TimeStatsReport, IReportBuilder
        {
        public TimeStatMonthlyReport(OBVATO.Core.DataObjects.Context context) : this(context, null)
            { }
        public TimeStatMonthlyReport(OBVATO.Core.DataObjects.Context context, DateRange range) : base(context, range)
            {

            }
        public override int GetReportSystemId()
            {
            return Classes.ReportSystemIds.TimeStatsMonthly;
            }
        public override int GetParentSystemId()
            {
            return Classes.ReportSystemIds.TimeStats;
            }
        /// <summary>
        /// ajoute un enregistement à la totalisation
        /// </summary>
        /// <param name="item">la ligne brute représentant l'enr de temps</param>
        /// <param name="data">les data où le comptage est fait</param>
        protected override void AddData(InvoicedActivityReportItem item, Dictionary<GroupKey, RpTimeStats> data)
            {
            // The month code puts rows from different months into different groups, even when
            // every other key field matches.
            int sum = YearAndMonth(item.OccurredOn);
            var key = new GroupKey(item.MatterId, item.EmployeeId, item.Billable, item.InvoicePriceMode ?? -1, sum);
            RpTimeStats v = null;
            if (!data.TryGetValue(key, out v))
                {
                v = new RpTimeStats(item);
                data[key] = v;
                }
            else
                {
                v.MntTotal += item.FeeRate * item.ElapsedTime;
                v.TimeTotal += item.ElapsedTime;
                }
            }

        public int YearAndMonth(DateTime date)
            {
            // Month 11 of year Y gives Y*100+11. The last two digits hold the month, and the codes
            // sort in date order.
            return date.Year * 100 + date.Month;
            }
        }
    }
