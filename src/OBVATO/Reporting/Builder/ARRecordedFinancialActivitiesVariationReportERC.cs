/*
 * Builds one report entry per ERC from facturable, non-outlay activities, with the groups ordered
 * by ERC name. Planned, entered, variation and adjustment totals are computed once over the whole
 * filtered list. Every entry carries them next to its own rows. Unlike some sibling reports, it
 * leaves the base sort unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportERC : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportERC(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1021;
        }

        public override int GetParentSystemId()
        {
            return 1018;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The base result must be a List<RpInvoicedActivity>; for any other type the as cast
            // yields null.
            List<RpInvoicedActivity> data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            data = data.Where(x => !x.IsOutlay && x.IsFacturable).ToList();
            // These totals cover all filtered rows, so every ERC entry below receives the same
            // report-wide values.
            decimal planifiedTime = RPIAVariationHelper.GetPlanifiedTime(data);
            decimal enteredTime = RPIAVariationHelper.GetEnteredTime(data);
            decimal enteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(data);
            decimal variation = RPIAVariationHelper.GetVariation(data);
            decimal variationAmt = RPIAVariationHelper.GetVariationAmount(data);
            // The adjustment is entered time plus variation. For example, 12 entered with a
            // variation of -3 gives 9, and the amounts combine the same way.
            decimal adjustement = enteredTime + variation;
            decimal adjustementAmt = enteredTimeAmount + variationAmt;
            List<RPIAVariationActorMatter> finalList = new List<RPIAVariationActorMatter>();
            // Groups come out in the order their ids first appear, so sorting by name first orders
            // the groups by ERC name. Two ERCs that share a name stay separate because grouping is
            // by id.
            foreach (var group in data.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var dataGroup = group.ToList();
                // The display name comes from the group's first row.
                finalList.Add(new RPIAVariationActorMatter(dataGroup.First().MatterERCName, dataGroup, false)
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
