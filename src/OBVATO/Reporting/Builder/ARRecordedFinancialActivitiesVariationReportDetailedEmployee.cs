/*
 * Builds one report entry per actor from facturable, non-outlay activities. Before the base query
 * runs, it replaces the sort with employee id and then occurrence date. Totals for planned,
 * entered, variation and adjustment are computed once over all filtered rows. Every actor entry
 * holds its own rows and those same report-wide totals.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportDetailedEmployee : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportDetailedEmployee(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1023;
        }

        public override int GetParentSystemId()
        {
            return 1018;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Assigning a new descriptor discards any sort set earlier on this instance. The rows
            // are then fetched ordered by employee id, then by date.
            this.SortDescriptor = new SortDescriptor();
            this.SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeId);
            this.SortDescriptor.Add(null, InvoicedActivityReportAttributes.OccurredOn);
            // The base result must be a List<RpInvoicedActivity>; for any other type the as cast
            // yields null.
            List<RpInvoicedActivity> data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            // Outlays and non-facturable rows are dropped before any total is computed, so neither
            // the totals nor the groups include them.
            data = data.Where(x => !x.IsOutlay && x.IsFacturable).ToList();
            // These values cover the whole filtered list, not one actor, which is why every entry
            // below gets the same figures.
            decimal planifiedTime = RPIAVariationHelper.GetPlanifiedTime(data);
            decimal enteredTime = RPIAVariationHelper.GetEnteredTime(data);
            decimal enteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(data);
            decimal variation = RPIAVariationHelper.GetVariation(data);
            decimal variationAmt = RPIAVariationHelper.GetVariationAmount(data);
            // The adjustment is entered time plus variation. For example, 7.5 entered with a
            // variation of 1.5 gives 9.
            decimal adjustement = enteredTime + variation;
            decimal adjustementAmt = enteredTimeAmount + variationAmt;
            List<RPIAVariationDetailedActorActivities> finalList = new List<RPIAVariationDetailedActorActivities>();
            // No LINQ ordering is applied here, so the groups follow the order in which each
            // ActorId first appears in the fetched rows.
            foreach (var group in data.GroupBy(x => x.ActorId))
            {
                var dataGroup = group.ToList();
                finalList.Add(new RPIAVariationDetailedActorActivities(dataGroup)
                {
                    ReportPlanifiedTime = planifiedTime,
                    ReportAdjustement = adjustement,
                    ReportEnteredTime = enteredTime,
                    ReportEnteredTimeAmount = enteredTimeAmount,
                    ReportVariation = variation,
                    ReportVariationAmount = variationAmt,
                    ReportAdjustementAmount = adjustementAmt
                });
            }
            return finalList;
        }
    }
}
