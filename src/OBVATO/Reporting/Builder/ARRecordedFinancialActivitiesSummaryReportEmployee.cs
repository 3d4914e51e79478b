/*
 * Builds a per-employee summary of recorded activities. FetchData sets the sort to employee name,
 * fetches rows from the base report and computes report-wide totals over all rows. It then groups
 * by ActorId and creates one RPIASummaryActorActivityCode per actor from that actor's rows. Every
 * entry gets the same report totals, so each actor row can be shown next to the grand totals. No
 * nested per-code or per-day breakdown is built here.
 */
using OBVATO.Business.Model;
using OBVATO.SYRANOR.BusinessObjects;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Query.Configuration;
using OBVATO.Core.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesSummaryReportEmployee : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportEmployee(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1011;
        }
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A fresh descriptor replaces any earlier sort. It is set before the base fetch is
            // called, so it is already in place when the rows are retrieved.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            
            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Counts distinct Ids, not rows: several rows sharing one Id count as a single
            // activity.
            var rpCount = rowObj.GroupBy(x => x.Id).Count();
            var rpSumInvoicableTime = RPIASummaryHelper.GetSumTimeInvoicableOnly(rowObj);
            var rpSumNotInvoicableTime = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rowObj);
            var rpSumProBonoTime = RPIASummaryHelper.GetSumTimeProBonoOnly(rowObj);
            var rpSumTime = RPIASummaryHelper.GetSumTime(rowObj);
            var rpSumHonoraireHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rowObj);
            var rpSumHonoraireFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rowObj);
            var rpSumHonoraire = RPIASummaryHelper.GetSumHonorary(rowObj);
            var rpSumOutlay = RPIASummaryHelper.GetSumOutlay(rowObj);

            List<RPIASummaryActorActivityCode> result = new List<RPIASummaryActorActivityCode>();

            // GroupBy keeps first-appearance order, so actors come out in the order the fetched
            // rows list them.
            var group_Actor = rowObj.GroupBy(x => x.ActorId);
            foreach (var kv in group_Actor)
            {
                var rowRecords = kv.ToList();

                // Sommaire des "Actors"
                result.Add(new RPIASummaryActorActivityCode(rowRecords, true, false)
                {
                    ReportSumActivity = rpCount,
                    ReportSumInvoicableTime = rpSumInvoicableTime,
                    ReportSumNotInvoicableTime = rpSumNotInvoicableTime,
                    ReportSumProBonoTime = rpSumProBonoTime,
                    ReportSumTime = rpSumTime,
                    ReportSumHonoraireHourlyRateMatter = rpSumHonoraireHourlyRate,
                    ReportSumHonoraireFlatRateMatter = rpSumHonoraireFlatRate,
                    ReportSumHonoraire = rpSumHonoraire,
                    ReportSumOutlay = rpSumOutlay
                });
            }

            return result;
        }
    }
}
