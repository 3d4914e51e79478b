/*
 * Builds a per-actor, per-day summary as a report, one actor node and a Days list with a single
 * day node. There are no reference flags: the actor and the date always come from the first row.
 * The actor node and the day node both get RPIASummaryHelper.SetSums totals over the whole list,
 * so they hold the same figures. The report's ReportSum* totals stay zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting
{
    public class RPIASummaryActorDay
    {
        public RPIASummaryActorDay(List<RpInvoicedActivity> activities)
        {
            // The actor node, including its day node, is fully built before the Actor assignment
            // and this SetSums call run. An empty list makes First() throw
            // InvalidOperationException.
            Actor = new RPIASummaryActorDay_Actor(activities) { Actor = activities.First().Actor };
            RPIASummaryHelper.SetSums(activities, Actor);
        }
        public RPIASummaryActorDay()
        {
        }
        public RPIASummaryActorDay_Actor Actor { get; set; }

        public int ReportSumActivity { get; set; }
        public decimal ReportSumInvoicableTime { get; set; }
        public decimal ReportSumNotInvoicableTime { get; set; }
        public decimal ReportSumProBonoTime { get; set; }
        public decimal ReportSumTime { get; set; }
        public decimal ReportSumHonoraireHourlyRateMatter { get; set; }
        public decimal ReportSumHonoraireFlatRateMatter { get; set; }
        public decimal ReportSumHonoraire { get; set; }
        public decimal ReportSumOutlay { get; set; }
    }
    public class RPIASummaryActorDay_Actor : IRPIASummarySums
    {
        public RPIASummaryActorDay_Actor(List<RpInvoicedActivity> activities)
        {
            if (Days == null) Days = new List<RPIASummaryActorDay_Day>();

            // Date takes the first row's FromDate, but the day's totals still cover every row
            // passed in, whatever its date.
            var date = new RPIASummaryActorDay_Day(activities) { Date = activities.First().FromDate };
            // The day constructor has already filled these totals from the same list, so this call
            // writes the same values again.
            RPIASummaryHelper.SetSums(activities, date);
            Days.Add(date);
        }
        public RPIASummaryActorDay_Actor()
        {
        }
        public RpActor Actor { get; set; }
        public List<RPIASummaryActorDay_Day> Days { get; set; }

        public int SumActivity { get; set; }
        public decimal SumInvoicableTime { get; set; }
        public decimal SumNotInvoicableTime { get; set; }
        public decimal SumProBonoTime { get; set; }
        public decimal SumTime { get; set; }
        public decimal SumHonoraireHourlyRateMatter { get; set; }
        public decimal SumHonoraireFlatRateMatter { get; set; }
        public decimal SumHonoraire { get; set; }
        public decimal SumOutlay { get; set; }
    }
    public class RPIASummaryActorDay_Day : IRPIASummarySums
    {
        public RPIASummaryActorDay_Day(List<RpInvoicedActivity> activities)
        {
            // The totals are filled here, before the caller's object initializer sets Date.
            // SetSums does not read Date, so that order has no effect.
            RPIASummaryHelper.SetSums(activities, this);
        }

        public DateTime? Date { get; set; }

        #region RPIASummarySums

        public int SumActivity { get; set; }
        public decimal SumInvoicableTime { get; set; }
        public decimal SumNotInvoicableTime { get; set; }
        public decimal SumProBonoTime { get; set; }
        public decimal SumTime { get; set; }
        public decimal SumHonoraireHourlyRateMatter { get; set; }
        public decimal SumHonoraireFlatRateMatter { get; set; }
        public decimal SumHonoraire { get; set; }
        public decimal SumOutlay { get; set; }
        #endregion
    }
}
