/*
 * Splits the base report's time statistics by week. Each row's group key gets a code made from a
 * year and a week number, so totals are kept per matter, employee, billable flag, price mode and
 * week. All fetching and filtering stays in the base FetchData, which calls this AddData for each
 * row.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Search;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using System.Globalization;

namespace OBVATO.Reporting.Builder
    {
    public class TimeStatsWeeklyReport : TimeStatsReport, IReportBuilder
        {
        public TimeStatsWeeklyReport(OBVATO.Core.DataObjects.Context context) : this(context, null)
            { }
        public TimeStatsWeeklyReport(OBVATO.Core.DataObjects.Context context, DateRange range) : base(context, range)
            {

            }

        public override int GetReportSystemId()
            {
            return Classes.ReportSystemIds.TimeStatsWeekly;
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
            int sum = YearAndWeek(item.OccurredOn);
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

        public int YearAndWeek(DateTime date)
            {
            int y = date.Year;
            // With FirstFullWeek and Sunday as the first day, week 1 starts on the first Sunday of
            // the year. The days before it get the last week number of the previous year, 52 or
            // 53.
            var week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);
            // Those leading days fall within the first six days of the year. When they report week
            // 52 or 53, the year is lowered, giving for example (Y-1)*100+52, so they join the
            // last week of year Y-1 instead of forming a separate group.
            if (week > 2 && date.DayOfYear < 7)
                    y--;
            return y * 100 + week;
            }
        }
    }
