/*
 * Builds the employee-then-responsible-person summary. Rows are fetched sorted by employee name
 * and then ERD name, and the report-wide totals are computed once over every row. The rows are
 * then grouped by ActorId, and within each employee by MatterERDId. Each outer entry carries the
 * copied report totals, while its actor node and each inner node get their own sums from SetSums
 * over just their rows. Both grouping levels rely on GroupBy keeping first-appearance order, so
 * the fetch sort decides the output order.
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
    /// Builds the summary report grouped by employee, then by the responsible person of the matters
    /// that employee worked on.
    /// </summary>
    public class ARRecordedFinancialActivitiesSummaryReportEmployeeERD : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportEmployeeERD(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            // Identifies this variant, while the parent id below ties it to the shared summary
            // parent.
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryEmployeeERD;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesSummaryParent;
        }

        /// <summary>
        /// Sorting by actor name then ERD name drives the order of both grouping levels.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A fresh descriptor on each call keeps sort keys from piling up over repeated
            // fetches, and it has to be set before the base fetch reads it.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.ERDActorName, SortOrder.Ascending);

            // The as-cast gives null for any other return type, and the GroupBy on the next line
            // would then throw.
            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Counts distinct activity ids rather than rows; rows with ids 7, 7 and 9 give 2.
            int reportSumActivity = rpInvoicedActivities.GroupBy(x => x.Id).Count();
            // These totals cover the whole fetched list and are copied unchanged onto every
            // employee entry.
            decimal reportSumTimeInvoicableOnly = RPIASummaryHelper.GetSumTimeInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeNonInvoicableOnly = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rpInvoicedActivities);
            decimal reportSumTimeProBonoOnly = RPIASummaryHelper.GetSumTimeProBonoOnly(rpInvoicedActivities);
            decimal reportSumTime = RPIASummaryHelper.GetSumTime(rpInvoicedActivities);
            decimal reportSumHonoraryHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rpInvoicedActivities);
            decimal reportSumHonoraryFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rpInvoicedActivities);
            decimal reportSumHonorary = RPIASummaryHelper.GetSumHonorary(rpInvoicedActivities);
            decimal reportSumOutlay = RPIASummaryHelper.GetSumOutlay(rpInvoicedActivities);

            List<RPIASummaryActorMatter> rpiaSummaryActorMatters = new List<RPIASummaryActorMatter>();
            // With no reordering here, employee groups come out in the employee-name order of the
            // fetch.
            var list = rpInvoicedActivities.GroupBy(x => x.ActorId);

            foreach (var item in list)
            {
                List<RpInvoicedActivity> _item = item.ToList();

                // The outer entry holds only report-wide figures; the employee's own figures live
                // on the Actor node set below.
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

                // A group from GroupBy always has at least one row, so First cannot throw; every
                // row shares the ActorId.
                RPIASummaryActorMatter_Actor rpiaSam_Actor = new RPIASummaryActorMatter_Actor()
                {
                    HasActorRef = true,
                    HasMatterRef = true,
                    Actor = _item.First().Actor
                };
                // Sums over all of this employee's rows, across every responsible person.
                RPIASummaryHelper.SetSums(_item, rpiaSam_Actor);

                // The list must exist before the inner loop adds to it.
                rpiaSam_Actor.Matters = new List<RPIASummaryActorMatter_Matter>();
                // The inner groups are keyed by MatterERDId but still go into Matters with the
                // first row's Matter, so a group covering several matters under one responsible
                // person shows only the first matter.
                var list1 = item.GroupBy(x => x.MatterERDId);
                // Inner groups follow the ERD-name order within this employee's rows.
                foreach (var item1 in list1)
                {
                    List<RpInvoicedActivity> _item1 = item1.ToList();
                    RPIASummaryActorMatter_Matter rpiaSamm = new RPIASummaryActorMatter_Matter(_item1);
                    rpiaSamm.Matter = _item1.First().Matter;
                    // Each inner node is summed from its own rows only, so the inner sums add up
                    // to the employee's sums.
                    RPIASummaryHelper.SetSums(_item1, rpiaSamm);

                    rpiaSam_Actor.Matters.Add(rpiaSamm);
                }

                // Attached only after its Matters list is complete.
                rpiaSam.Actor = rpiaSam_Actor;
                rpiaSummaryActorMatters.Add(rpiaSam);
            }

            return rpiaSummaryActorMatters;
        }
    }
}
