/*
 * Builds one report entry per ERD from facturable, non-outlay activities. It first sets the base
 * query to sort by ERD actor name. Planned, entered, variation and adjustment totals are computed
 * once over every filtered row. Each ERD entry carries those report-wide totals along with its own
 * rows.
 */
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportERD : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportERD(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1022;
        }

        public override int GetParentSystemId()
        {
            return 1018;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A new descriptor replaces any earlier sort on this instance. The rows then arrive
            // ordered by ERD actor name, and that order decides the group order below.
            this.SortDescriptor = new SortDescriptor();
            this.SortDescriptor.Add(null, InvoicedActivityReportAttributes.ERDActorName);
            // The base result must be a List<RpInvoicedActivity>; for any other type the as cast
            // yields null.
            List<RpInvoicedActivity> data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            data = data.Where(x => !x.IsOutlay && x.IsFacturable).ToList();
            // These are taken over the whole filtered list, not per ERD, so every entry gets
            // identical totals.
            decimal planifiedTime = RPIAVariationHelper.GetPlanifiedTime(data);
            decimal enteredTime = RPIAVariationHelper.GetEnteredTime(data);
            decimal enteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(data);
            decimal variation = RPIAVariationHelper.GetVariation(data);
            decimal variationAmt = RPIAVariationHelper.GetVariationAmount(data);
            // The adjustment is entered time plus variation. For example, 4 entered with a
            // variation of 2 gives 6.
            decimal adjustement = enteredTime + variation;
            decimal adjustementAmt = enteredTimeAmount + variationAmt;
            List<RPIAVariationActorMatter> finalList = new List<RPIAVariationActorMatter>();
            // No LINQ ordering is applied here, so the groups keep the order in which each ERD id
            // first appears in the name-sorted rows.
            foreach (var group in data.GroupBy(x => x.MatterERDId))
            {
                var dataGroup = group.ToList();
                // The display name comes from the group's first row.
                finalList.Add(new RPIAVariationActorMatter(dataGroup.First().MatterERDName, dataGroup, false)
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
