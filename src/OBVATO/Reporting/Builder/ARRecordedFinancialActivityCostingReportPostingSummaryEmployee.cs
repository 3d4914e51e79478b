/*
 * Summarises costed billable and non-billable time per employee, built on top of the recorded
 * financial activity report. It sets the sort to elapsed time, lets the base report fetch the
 * activity lines, and drops outlay lines. Time, costing, billable-fee and margin totals are
 * computed once over all remaining lines. One RPIACostingActorActivity is then built per actor
 * from that actor's lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Patterns;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivityCostingReportPostingSummaryEmployee : ARRecordedFinancialActivityReport, IReportBuilder
    {
        //
        // Construteur
        //
        public ARRecordedFinancialActivityCostingReportPostingSummaryEmployee(Context context) : base(context)
        {
        }

        //
        // Réécriture d'interface
        //
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesCostingSummaryEmployee;
        }

        /// <summary>
        /// Points to the detailed employee costing report as the parent of this summary.
        /// </summary>
        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesCostingDetailedEmployee;
        }
                
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The sort is replaced, not added to, before the base fetch, so the lines come back
            // ordered by elapsed time.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.ElapsedTime);
            var lines = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            // Only non-outlay lines are kept, so every total and per-actor group below is time
            // only.
            lines = lines.Where(x => x.IsOutlay == false).ToList();
            var nonFacturable = RPIACostingHelper.GetTimeNonFacturable(lines);
            var facturable = RPIACostingHelper.GetTimeFacturable(lines);
            // Total time is the non-billable plus the billable time; costingTotal below is built
            // the same way from the costing amounts.
            var total = nonFacturable + facturable;

            var costingNonFacturable = RPIACostingHelper.GetCostingTimeNonFacturable(lines);
            var costingFacturable = RPIACostingHelper.GetCostingTimeFacturable(lines);
            var costingTotal = costingNonFacturable + costingFacturable;


            var fraisFacturable = RPIACostingHelper.GetSellerFacturable(lines);
            var marge = RPIACostingHelper.GetProfitMargin(lines);

            var items = new List<RPIACostingActorActivity>();
            // Every actor's item gets the same report-wide totals: with two actors, both items
            // carry the same ReportTotalTime and ReportProfitMargin, and only the lines passed in
            // differ.
            foreach (var grouping in lines.GroupBy(x => x.ActorId))
            {
                var acts = grouping.ToList();
                items.Add(new RPIACostingActorActivity(acts)
                {
                    ReportTimeNonFacturable = nonFacturable,
                    ReportTimeFacturable = facturable,
                    ReportTotalTime= total,

                    ReportCostingTimeNonFacturable = costingNonFacturable,
                    ReportCostingTimeFacturable = costingFacturable,
                    ReportCostingHonoraire = costingTotal,

                    ReportSellerFacturable = fraisFacturable,
                    ReportProfitMargin= marge,
                });
            }
            return items;
        }
    }
}
