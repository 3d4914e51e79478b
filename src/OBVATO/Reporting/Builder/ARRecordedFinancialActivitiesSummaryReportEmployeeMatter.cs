/*
 * Builds a three-level summary of recorded financial activities, first by employee and then by
 * matter. It sorts on employee name and matter number and fetches the rows through the base
 * report. It computes report-wide totals once and copies them into every top-level entry. Rows are
 * grouped by ActorId, and each group becomes an actor node summed by SetSums. The node's matters
 * are grouped by MatterMatterId and summed separately. Unlike grouping in first-seen order, both
 * levels are ordered explicitly here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesSummaryReportEmployeeMatter : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportEmployeeMatter(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryEmployeeMatter;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryParent;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);

            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Distinct Ids are counted, so an activity spread across several rows adds one to the
            // total.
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
            // Grouping on ActorId keeps two employees with the same display name apart, even
            // though ordering below is by name.
            var list = rpInvoicedActivities.GroupBy(x => x.ActorId);

            // Orders employee groups by the full name on each group's first row; the sort is
            // stable, so groups with equal names keep their first-seen order. For example, groups
            // named "B" then "A" come out as "A", "B".
            foreach (var item in list.OrderBy(x => x.First().ActorFullName))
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

                // The actor node takes the Actor object from the first row, assuming every row in
                // an ActorId group carries the same actor.
                RPIASummaryActorMatter_Actor rpiaSam_Actor = new RPIASummaryActorMatter_Actor()
                {
                    HasActorRef = true,
                    HasMatterRef = true,
                    Actor = _item.First().Actor
                };
                // Sums span all of this employee's rows across every matter, so they equal the
                // total of the matter figures built below.
                RPIASummaryHelper.SetSums(_item, rpiaSam_Actor);

                // A new list for each employee keeps each actor's matters separate.
                rpiaSam_Actor.Matters = new List<RPIASummaryActorMatter_Matter>();
                var list1 = item.GroupBy(x => x.MatterMatterId);
                // Matter groups are sorted by the matter number on their first row, so the order
                // no longer depends on the row order from the fetch.
                foreach (var item1 in list1.OrderBy(x => x.First().MatterMatterNumber))
                {
                    List<RpInvoicedActivity> _item1 = item1.ToList();
                    RPIASummaryActorMatter_Matter rpiaSamm = new RPIASummaryActorMatter_Matter(_item1);
                    // Every row in the group shares the MatterMatterId, so the first row's Matter
                    // stands for the whole group.
                    rpiaSamm.Matter = _item1.First().Matter;
                    RPIASummaryHelper.SetSums(_item1, rpiaSamm);

                    rpiaSam_Actor.Matters.Add(rpiaSamm);
                }

                rpiaSam.Actor = rpiaSam_Actor;
                rpiaSummaryActorMatters.Add(rpiaSam);
            }

            return rpiaSummaryActorMatters;
        }
    }
}
