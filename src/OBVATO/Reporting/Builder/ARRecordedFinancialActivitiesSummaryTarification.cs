/*
 * Builds a summary of recorded activities grouped by matter pricing mode. FetchData fetches rows
 * from the base report with no sort set beforehand and computes report-wide totals over all rows.
 * It then sorts and groups the rows by MatterPriceMode in memory and emits one
 * RPIASummaryClassification per mode. Each entry gets its own rows plus the same report totals.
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
    public class ARRecordedFinancialActivitiesSummaryTarification : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryTarification(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1009;
        }
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The base result must be a List<RpInvoicedActivity>. With the as cast, any other type
            // yields null and the grouping below throws.
            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Distinct Ids: three rows with Ids 5, 5 and 7 count as 2 activities.
            var rpCount = rowObj.GroupBy(x => x.Id).Count();
            var rpSumInvoicableTime = RPIASummaryHelper.GetSumTimeInvoicableOnly(rowObj);
            var rpSumNotInvoicableTime = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rowObj);
            var rpSumProBonoTime = RPIASummaryHelper.GetSumTimeProBonoOnly(rowObj);
            var rpSumTime = RPIASummaryHelper.GetSumTime(rowObj);
            var rpSumHonoraireHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rowObj);
            var rpSumHonoraireFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rowObj);
            var rpsumHonoraire = RPIASummaryHelper.GetSumHonorary(rowObj);
            var rpSumOutlay = RPIASummaryHelper.GetSumOutlay(rowObj);

            // Sommaire des " Classification ", on groupe par mode de tarification
            List<RPIASummaryClassification> summaryTarification = new List<RPIASummaryClassification>();
            // Sorting before GroupBy fixes the group order, since GroupBy emits groups in order of
            // first appearance. For example, modes B, A, B become groups A then B.
            var groupTarification = rowObj.OrderBy(x => x.MatterPriceMode).GroupBy(x => x.MatterPriceMode);

            foreach (var kv1 in groupTarification)
            {
                var rowRecords = kv1.ToList();

                // The mode label comes from the first row, which shares the group key with all the
                // others.
                summaryTarification.Add(new RPIASummaryClassification(rowRecords, rowRecords.First().MatterPriceMode)
                {
                    ReportSumActivity = rpCount,
                    ReportSumInvoicableTime = rpSumInvoicableTime,
                    ReportSumNotInvoicableTime = rpSumNotInvoicableTime,
                    ReportSumProBonoTime = rpSumProBonoTime,
                    ReportSumTime = rpSumTime,
                    ReportSumHonoraire = rpsumHonoraire,
                    ReportSumHonoraireHourlyRateMatter = rpSumHonoraireHourlyRate,
                    ReportSumHonoraireFlatRateMatter = rpSumHonoraireFlatRate,
                    ReportSumOutlay= rpSumOutlay
                });
            }

            // Empty input gives an empty list, since there are no groups to add.
            return summaryTarification;
        }
        
    }
}
