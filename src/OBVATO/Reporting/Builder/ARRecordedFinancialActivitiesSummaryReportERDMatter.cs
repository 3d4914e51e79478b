/*
 * Builds a three-level summary of recorded financial activities, first by the actor taken from
 * MatterERDId and then by matter. It sorts on ERD actor name and matter number and fetches the
 * rows through the base report. It computes report-wide totals once and copies them into every
 * top-level entry. Each entry wraps an actor node, and SetSums fills that node from all of the
 * actor's rows. The actor node holds one matter node per MatterMatterId, each summed over its own
 * rows only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesSummaryReportERDMatter : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportERDMatter(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryERDMatter;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryParent;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            // The two keys apply in order: rows are ordered by ERD actor name, and rows with the
            // same name are ordered by matter number.
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.ERDActorName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);

            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Counts distinct Ids, so repeated rows for one activity are counted once in the
            // report total.
            int reportSumActivity = rpInvoicedActivities.GroupBy(x => x.Id).Count();
            decimal reportSumTimeInvoicableOnly = RPIASummaryHelper.GetSumTimeInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeNonInvoicableOnly = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeProBonoOnly = RPIASummaryHelper.GetSumTimeProBonoOnly(rpInvoicedActivities);
            decimal reportSumTime = RPIASummaryHelper.GetSumTime(rpInvoicedActivities);
            decimal reportSumHonoraryHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rpInvoicedActivities);
            decimal reportSumHonoraryFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rpInvoicedActivities);
            decimal reportSumHonorary = RPIASummaryHelper.GetSumHonorary(rpInvoicedActivities);
            decimal reportSumOutlay = RPIASummaryHelper.GetSumOutlay(rpInvoicedActivities);

            List<RPIASummaryActorMatter> rpiaSummaryActorMatters = new List<RPIASummaryActorMatter>();
            // Groups appear in the order each MatterERDId is first met in the sorted rows, so
            // top-level order follows the ERD actor-name sort rather than an explicit OrderBy.
            var list = rpInvoicedActivities.GroupBy(x => x.MatterERDId);

            foreach (var item in list)
            {
                List<RpInvoicedActivity> _item = item.ToList();

                RPIASummaryActorMatter rpiaSam = new RPIASummaryActorMatter()
                {
                    HasActorRef = true,
                    HasMatterRef = true,
                    ReportSumActivity = reportSumActivity,
                    ReportSumInvoicableTime = reportSumTimeInvoicableOnly,
                    ReportSumNotInvoicableTime = reportSumTimeNonInvoicableOnly,
                    ReportSumProBonoTime = reportSumTimeProBonoOnly,
                    ReportSumTime = reportSumTime,
                    ReportSumHonoraireHourlyRateMatter = reportSumHonoraryHourlyRate,
                    ReportSumHonoraireFlatRateMatter = reportSumHonoraryFlatRate,
                    ReportSumHonoraire = reportSumHonorary,
                    ReportSumOutlay = reportSumOutlay
                };

                // The group key, a MatterERDId, is the value passed to RpActor.CreateWithCache
                // together with the report Context to obtain the actor shown for this group.
                RPIASummaryActorMatter_Actor rpiaSam_Actor = new RPIASummaryActorMatter_Actor()
                {
                    HasActorRef = true,
                    HasMatterRef = true,
                    Actor = RpActor.CreateWithCache(item.Key, Context)
                };
                // Actor-level sums cover every row of the group across all its matters, so they
                // equal the sum of the per-matter figures computed below.
                RPIASummaryHelper.SetSums(_item, rpiaSam_Actor);

                // The list must exist before the loop adds to it, and it is rebuilt for each actor
                // so matters never leak between actors.
                rpiaSam_Actor.Matters = new List<RPIASummaryActorMatter_Matter>();
                // Grouping the same rows again by MatterMatterId splits one actor's activities
                // into matters, again in first-seen order, which follows the matter-number sort.
                var list1 = item.GroupBy(x => x.MatterMatterId);
                foreach (var item1 in list1)
                {
                    List<RpInvoicedActivity> _item1 = item1.ToList();
                    RPIASummaryActorMatter_Matter rpiaSamm = new RPIASummaryActorMatter_Matter(_item1);
                    // First() is safe because GroupBy never yields an empty group, and every row
                    // of the group shares the same MatterMatterId.
                    rpiaSamm.Matter = _item1.First().Matter;
                    RPIASummaryHelper.SetSums(_item1, rpiaSamm);

                    rpiaSam_Actor.Matters.Add(rpiaSamm);
                }

                // The actor node, now holding its matters, is attached only after all matter
                // groups are built.
                rpiaSam.Actor = rpiaSam_Actor;
                rpiaSummaryActorMatters.Add(rpiaSam);
            }

            return rpiaSummaryActorMatters;
        }
    }
}
