/*
 * Builds one report entry per matter from facturable, non-outlay activities, after setting the
 * base query to sort by matter number. Planned, entered, variation and adjustment totals are
 * computed once for all filtered rows. Each matter entry receives them together with its own rows.
 * Entries are created with an empty name and the flag set to true, unlike the other variation
 * reports.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportMatter : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportMatter(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1019;
        }

        public override int GetParentSystemId()
        {
            return 1018;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A new descriptor replaces any earlier sort. The rows then come back by matter
            // number, and that order decides the group order.
            this.SortDescriptor = new SortDescriptor();
            this.SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber);
            // The base result must be a List<RpInvoicedActivity>; for any other type the as cast
            // yields null.
            List<RpInvoicedActivity> data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            data = data.Where(x => !x.IsOutlay && x.IsFacturable).ToList();
            // These totals span every filtered row, so all matter entries share the same
            // report-wide values.
            decimal planifiedTime = RPIAVariationHelper.GetPlanifiedTime(data);
            decimal enteredTime = RPIAVariationHelper.GetEnteredTime(data);
            decimal enteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(data);
            decimal variation = RPIAVariationHelper.GetVariation(data);
            decimal variationAmt = RPIAVariationHelper.GetVariationAmount(data);
            // The adjustment is entered time plus variation. For example, 20 entered with a
            // variation of -5 gives 15.
            decimal adjustement = enteredTime + variation;
            decimal adjustementAmt = enteredTimeAmount + variationAmt;
            List<RPIAVariationActorMatter> finalList = new List<RPIAVariationActorMatter>();
            // Groups follow the order in which each matter id first appears in the number-sorted
            // rows.
            foreach (var group in data.GroupBy(x => x.MatterMatterId))
            {
                var dataGroup = group.ToList();
                // An empty name with true is passed here, while the other variation reports pass a
                // group name with false.
                finalList.Add(new RPIAVariationActorMatter(string.Empty, dataGroup, true)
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
