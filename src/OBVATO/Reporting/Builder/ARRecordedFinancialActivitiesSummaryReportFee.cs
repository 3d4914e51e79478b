/*
 * Builds a summary of recorded activities per fee code. FetchData sorts by fee code, fetches rows
 * from the base report and discards rows with no fee code. It then computes report-wide totals
 * over the remaining rows. Finally it creates one RPIASummaryFeeMatter per distinct FeeCode from
 * that code's rows, and each entry also receives the same report totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Query.Configuration;
using OBVATO.Business.Model;
using OBVATO.SYRANOR.BusinessObjects;
using OBVATO.Core;
using OBVATO.Core.Types;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesSummaryReportFee : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportFee(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1008;
        }
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            // Ascending fee code order. GroupBy below keeps first-appearance order, so the groups
            // follow this sort as the rows come back from the fetch.
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.FeeCode, SortOrder.Ascending);

            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Retrait des enregistrement null
            rowObj = rowObj.Where(x => !string.IsNullOrEmpty(x.FeeCode)).ToList();

            // Counts distinct Ids among the rows that have a fee code.
            var rpCount = rowObj.GroupBy(x => x.Id).Count();
            var rpSumInvoicableTime = RPIASummaryHelper.GetSumTimeInvoicableOnly(rowObj);
            var rpSumNotInvoicableTime = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rowObj);
            var rpSumProBonoTime = RPIASummaryHelper.GetSumTimeProBonoOnly(rowObj);
            var rpSumTime = RPIASummaryHelper.GetSumTime(rowObj);
            var rpSumHonoraireHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rowObj);
            var rpSumHonoraireFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rowObj);
            var rpSumHonoraire = RPIASummaryHelper.GetSumHonorary(rowObj);
            var rpSumOutlay = RPIASummaryHelper.GetSumOutlay(rowObj);

            List<RPIASummaryFeeMatter> result = new List<RPIASummaryFeeMatter>();

            var groupFee = rowObj.GroupBy(x => x.FeeCode);
            foreach (var kv in groupFee)
            {
                var rowRecords = kv.ToList();
                // The false argument is passed as is. The initializer runs after construction, so
                // it layers the report-wide totals on top.
                result.Add(new RPIASummaryFeeMatter(rowRecords, false)
                {
                    ReportSumActivity = rpCount,
                    ReportSumInvoicableTime = rpSumInvoicableTime,
                    ReportSumNotInvoicableTime = rpSumNotInvoicableTime,
                    ReportSumProBonoTime = rpSumProBonoTime,
                    ReportSumTime = rpSumTime,
                    ReportSumHonoraire = rpSumHonoraire,
                    ReportSumHonoraireHourlyRateMatter = rpSumHonoraireHourlyRate,
                    ReportSumHonoraireFlatRateMatter = rpSumHonoraireFlatRate,
                    ReportSumOutlay = rpSumOutlay
                });
            }

            // An empty or fully filtered input yields an empty list, since no groups are formed.
            return result;
        }


    }
}
