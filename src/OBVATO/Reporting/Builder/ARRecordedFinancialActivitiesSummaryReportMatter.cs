/*
 * Builds the per-matter summary. Rows are fetched sorted by matter number, report-wide totals and
 * the distinct activity count are taken over all rows, and the rows are then grouped by
 * MatterMatterId. One RPIASummaryActorMatter per group is returned, with the report totals copied
 * onto each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Builds the summary report with one entry per matter, each carrying the report-wide totals.
    /// </summary>
    public class ARRecordedFinancialActivitiesSummaryReportMatter : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportMatter(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            // This is the variant id; the parent id identifies the summary report family that all
            // summary variants share.
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryMatter;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryParent;
        }

        /// <summary>
        /// The ascending matter-number sort carries through to the group order because GroupBy
        /// keeps first-appearance order.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Set before the base fetch, which reads SortDescriptor when it loads the rows.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);

            // A null result from the cast would make the GroupBy below throw.
            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Distinct activity ids, not rows; an activity split across several rows counts once.
            int reportSumActivity = rpInvoicedActivities.GroupBy(x => x.Id).Count();
            // Computed once from the full list so that every entry shows the same footer figures.
            decimal reportSumTimeInvoicableOnly = RPIASummaryHelper.GetSumTimeInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeNonInvoicableOnly = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeProBonoOnly = RPIASummaryHelper.GetSumTimeProBonoOnly(rpInvoicedActivities);
            decimal reportSumTime = RPIASummaryHelper.GetSumTime(rpInvoicedActivities);
            decimal reportSumHonoraryHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rpInvoicedActivities);
            decimal reportSumHonoraryFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rpInvoicedActivities);
            decimal reportSumHonorary = RPIASummaryHelper.GetSumHonorary(rpInvoicedActivities);
            decimal reportSumOutlay = RPIASummaryHelper.GetSumOutlay(rpInvoicedActivities);

            List<RPIASummaryActorMatter> rpiaSummaryActorMatters = new List<RPIASummaryActorMatter>();
            // Grouping by MatterMatterId; the constructor works out each matter's own sums from
            // its rows.
            var list = rpInvoicedActivities.GroupBy(x => x.MatterMatterId);

            // Each group has at least one row, and ToList fixes the rows passed to the
            // constructor.
            foreach (var item in list)
            {
                List<RpInvoicedActivity> _item = item.ToList();
                // hasActorRef false marks the entries as having no actor. The object initializer
                // runs after the constructor, so the report totals set here replace anything the
                // constructor put in those properties.
                rpiaSummaryActorMatters.Add(new RPIASummaryActorMatter(_item, hasActorRef: false, hasMatterRef: true)
                {
                    ReportSumActivity = reportSumActivity,
                    ReportSumInvoicableTime = reportSumTimeInvoicableOnly,
                    ReportSumNotInvoicableTime = reportSumTimeNonInvoicableOnly,
                    ReportSumProBonoTime = reportSumTimeProBonoOnly,
                    ReportSumTime = reportSumTime,
                    ReportSumHonoraire = reportSumHonorary,
                    ReportSumHonoraireHourlyRateMatter = reportSumHonoraryHourlyRate,
                    ReportSumHonoraireFlatRateMatter = reportSumHonoraryFlatRate,
                    ReportSumOutlay = reportSumOutlay
                });
            }

            // Returned as object, so callers must cast it back to List<RPIASummaryActorMatter>.
            return rpiaSummaryActorMatters;
        }
    }
}
