/*
 * Builds a summary of recorded financial activities grouped by activity code. It sets a sort on
 * definition code, fetches the invoiced-activity rows through the base report, and computes
 * report-wide totals once over all rows. It then groups the rows by Code and wraps each group in
 * an RPIASummaryActorActivityCode. Each wrapper holds that group's rows plus identical copies of
 * the totals. An empty fetch yields zero totals and an empty result list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesSummaryReportActivityCode : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportActivityCode(Context context) : base(context)
        {
        }

        /// <summary>
        /// Returns the same id as GetParentSystemId, so this builder is identified by the parent
        /// summary id itself rather than by a child id of its own.
        /// </summary>
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryParent;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryParent;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A fresh descriptor replaces any earlier sort before the base fetch runs, leaving
            // only the definition-code ordering.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.DefinitionCode, SortOrder.Ascending);

            // The as cast yields null if the base result is not a List<RpInvoicedActivity>, and
            // the GroupBy below would then throw, so the base fetch must return that list type.
            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Counts distinct activity ids rather than rows, so rows sharing an Id count once; for
            // example, rows with Ids 5, 5 and 7 give 2.
            int reportSumActivity = rpInvoicedActivities.GroupBy(x => x.Id).Count();
            decimal reportSumTimeInvoicableOnly = RPIASummaryHelper.GetSumTimeInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeNonInvoicableOnly = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeProBonoOnly = RPIASummaryHelper.GetSumTimeProBonoOnly(rpInvoicedActivities);
            decimal reportSumTime = RPIASummaryHelper.GetSumTime(rpInvoicedActivities);
            decimal reportSumHonoraryHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rpInvoicedActivities);
            decimal reportSumHonoraryFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rpInvoicedActivities);
            decimal reportSumHonorary = RPIASummaryHelper.GetSumHonorary(rpInvoicedActivities);
            decimal reportSumOutlay = RPIASummaryHelper.GetSumOutlay(rpInvoicedActivities);

            List<RPIASummaryActorActivityCode> rpiaSummaryActorActivityCodes = new List<RPIASummaryActorActivityCode>();
            // GroupBy keeps groups in the order each key is first seen in the fetched list, so
            // group order follows the row order the sort above produced, and no group is ever
            // empty.
            var list = rpInvoicedActivities.GroupBy(x => x.Code);

            foreach (var item in list)
            {
                List<RpInvoicedActivity> _item = item.ToList();
                // Every group object receives the same whole-report totals next to its own rows,
                // with the actor flag off and the code flag on.
                rpiaSummaryActorActivityCodes.Add(new RPIASummaryActorActivityCode(_item, hasActorRef: false, hasCodeRef: true)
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

            return rpiaSummaryActorActivityCodes;
        }
    }
}
