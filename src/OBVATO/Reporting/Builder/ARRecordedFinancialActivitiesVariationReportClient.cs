/*
 * Turns the base activity list into one report entry per client. It keeps only the facturable,
 * non-outlay activities and computes the planned, entered, variation and adjustment totals once
 * over all of them. It then groups the rows by client id in client-number order. Each client entry
 * gets its own rows plus the same report-wide totals.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportClient : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportClient(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1018;
        }

        /// <summary>
        /// The parent id equals this report's own id. The sibling variation reports in these files
        /// return this same value as their parent.
        /// </summary>
        public override int GetParentSystemId()
        {
            return 1018;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The base result must be a List<RpInvoicedActivity>, because the as cast yields null
            // for any other type.
            List<RpInvoicedActivity> data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            data = data.Where(x => !x.IsOutlay && x.IsFacturable).ToList();
            // The totals are taken over every filtered row rather than per group, so each client
            // entry carries identical report-wide figures.
            decimal planifiedTime = RPIAVariationHelper.GetPlanifiedTime(data);
            decimal enteredTime = RPIAVariationHelper.GetEnteredTime(data);
            decimal enteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(data);
            decimal variation = RPIAVariationHelper.GetVariation(data);
            decimal variationAmt = RPIAVariationHelper.GetVariationAmount(data);
            // The adjustment is entered time plus variation. For example, 10 entered hours with a
            // variation of -2 gives 8.
            decimal adjustement = enteredTime + variation;
            decimal adjustementAmt = enteredTimeAmount + variationAmt;
            List<RPIAVariationActorMatter> finalList = new List<RPIAVariationActorMatter>();
            // GroupBy keeps groups in the order their keys first appear, so sorting by client
            // number first makes the groups come out in that order. Grouping is by id, so two
            // clients that share a number stay separate.
            foreach (var group in data.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var dataGroup = group.ToList();
                // The client name and number come from the first row of the group.
                finalList.Add(new RPIAVariationActorMatter(dataGroup.First().MatterClientName, dataGroup.First().MatterClientNumber, dataGroup, false)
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
