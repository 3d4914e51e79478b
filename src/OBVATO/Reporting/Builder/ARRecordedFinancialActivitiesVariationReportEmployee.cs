/*
 * Builds a variation report grouped by employee over billable, non-outlay activities. It sorts by
 * employee name and fetches the rows through the base report. It keeps only billable time rows and
 * computes footer totals for planned time, entered time, variation and adjustment. It then groups
 * the rows by ActorId into RPIAVariationActorMatter entries. Each entry gets the employee's name,
 * its rows, no matter reference, and the shared totals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesVariationReportEmployee : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesVariationReportEmployee(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesVariationEmployee;
        }

        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesVariationParent;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);

            List<RpInvoicedActivity> rpInvoicedActivities = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            // Outlays and non-billable rows are removed before the totals, so they count neither
            // in the footer nor in any employee group.
            rpInvoicedActivities = rpInvoicedActivities.Where(x => !x.IsOutlay && x.IsFacturable).ToList();

            ///////////////////////
            // Get Total des Variations et Ajustements, pour affichage dans le Footer
            ///////////////////////
            decimal reportSumPlanifiedTime = RPIAVariationHelper.GetPlanifiedTime(rpInvoicedActivities);
            decimal reportSumEnteredTime = RPIAVariationHelper.GetEnteredTime(rpInvoicedActivities);
            decimal reportSumEnteredTimeAmount = RPIAVariationHelper.GetEnteredTimeAmount(rpInvoicedActivities);
            decimal reportSumVariation = RPIAVariationHelper.GetVariation(rpInvoicedActivities);
            decimal reportSumVariationAmount = RPIAVariationHelper.GetVariationAmount(rpInvoicedActivities);
            // Adjustment adds variation to entered time, and the amount on the next line adds the
            // amounts in the same way; entered 6 and variation 1.5 give 7.5.
            decimal reportSumAdjustement = reportSumEnteredTime + reportSumVariation;
            decimal reportSumAdjustementAmount = reportSumEnteredTimeAmount + reportSumVariationAmount;


            List<RPIAVariationActorMatter> rpiaVariationActorMatter = new List<RPIAVariationActorMatter>();
            // Groups follow the first-seen order of each ActorId, and so the employee-name sort,
            // because no explicit OrderBy is applied here.
            var list = rpInvoicedActivities.GroupBy(x => x.ActorId);

            foreach (var item in list)
            {
                List<RpInvoicedActivity> _item = item.ToList();

                // The label comes from the first row's ActorFullName; GroupBy never yields an
                // empty group, so First() cannot fail, and hasMatterRef is false for this
                // employee-only view.
                rpiaVariationActorMatter.Add(new RPIAVariationActorMatter(_item.First().ActorFullName, _item, hasMatterRef: false)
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

            return rpiaVariationActorMatter;
        }
    }
}
