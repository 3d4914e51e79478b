/*
 * Builds a variation report listing each billable, non-outlay activity with its rows. It sorts by
 * occurrence date, fetches the rows through the base report, and drops outlays and non-billable
 * rows. It computes footer totals for planned time, entered time, variation and adjustment over
 * the remaining rows. It then groups the rows by activity Id and passes the same totals to every
 * RPIAVariationDetailedActorActivities.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportDetailedActivity : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportDetailedActivity(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesVariationDetailedActivity;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesVariationParent;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.OccurredOn, SortOrder.Ascending);

            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            // Filtering comes before any total is computed, so the footer figures and the groups
            // both cover only billable time rows and never outlays.
            rpInvoicedActivities = rpInvoicedActivities.Where(x => !x.IsOutlay && x.IsFacturable).ToList();

            ///////////////////////
            // Get Total des Variations et Ajustements, pour affichage dans le Footer
            ///////////////////////
            decimal reportSumPlanifiedTime = RPIAVariationHelper.GetPlanifiedTime(rpInvoicedActivities);
            decimal reportSumEnteredTime = RPIAVariationHelper.GetEnteredTime(rpInvoicedActivities);
            decimal reportSumEnteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(rpInvoicedActivities);
            decimal reportSumVariation = RPIAVariationHelper.GetVariation(rpInvoicedActivities);
            decimal reportSumVariationAmount = RPIAVariationHelper.GetVariationAmount(rpInvoicedActivities);
            // Adjustment is entered time plus variation; for example, 10 hours entered with a
            // variation of -2 gives 8. The amount on the next line is derived the same way from
            // the monetary figures.
            decimal reportSumAdjustement = reportSumEnteredTime + reportSumVariation;
            decimal reportSumAdjustementAmount = reportSumEnteredTimeAmount + reportSumVariationAmount;


            List<RPIAVariationDetailedActorActivities> rpiaVariationActorActivity = new List<RPIAVariationDetailedActorActivities>();
            // Ordering by Id before grouping makes the groups come out in ascending Id order, so
            // this, not the occurrence-date sort, decides the order of the activity entries.
            var list = rpInvoicedActivities.OrderBy(x => x.Id).GroupBy(x => x.Id);

            foreach (var item in list)
            {
                // Inside one activity, the rows are ordered by actor full name.
                List<RpInvoicedActivity> _item = item.OrderBy(x => x.ActorFullName).ToList();

                rpiaVariationActorActivity.Add(new RPIAVariationDetailedActorActivities(_item)
                {
                    ////////////////////////////////
                    //On passe les Totaux des Variations et Ajustements
                    ////////////////////////////////
                    ReportPlanifiedTime = reportSumPlanifiedTime,
                    ReportAdjustement = reportSumAdjustement,
                    ReportEnteredTime = reportSumEnteredTime,
                    ReportEnteredTimeAmount = reportSumEnteredTimeAmount,
                    ReportVariation = reportSumVariation,
                    ReportVariationAmount = reportSumVariationAmount,
                    ReportAdjustementAmount = reportSumAdjustementAmount
                });
            }

            return rpiaVariationActorActivity;
        }
    }
}
