/*
 * Builds a summary of recorded activities grouped by matter type. FetchData takes the activity
 * rows from the base report and computes report-wide totals once over all of them. It then sorts
 * and groups the rows by MatterMatterType and emits one RPIASummaryClassification per group. Each
 * entry holds its own rows plus the same report totals, so every entry carries both its group
 * figures and the grand totals. No SortDescriptor is set before fetching; the ordering is done in
 * memory on the fetched rows.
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
    public class ARRecordedFinancialActivitiesSummaryMatterType : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryMatterType(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1010;
        }
        /// <summary>
        /// Returns the same parent id, 1006, as every other builder in this set.
        /// </summary>
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The base result must be a List<RpInvoicedActivity>. With the as cast, any other type
            // yields null and the grouping below throws.
            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Counts distinct Ids rather than rows: rows with Ids 5, 5 and 7 give 2.
            var rpCount = rowObj.GroupBy(x => x.Id).Count();
            var rpSumInvoicableTime = RPIASummaryHelper.GetSumTimeInvoicableOnly(rowObj);
            var rpSumNotInvoicableTime = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rowObj);
            var rpSumProBonoTime = RPIASummaryHelper.GetSumTimeProBonoOnly(rowObj);
            var rpSumTime = RPIASummaryHelper.GetSumTime(rowObj);
            var rpSumHonoraireHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rowObj);
            var rpSumHonoraireFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rowObj);
            var rpsumHonoraire = RPIASummaryHelper.GetSumHonorary(rowObj);
            var rpSumOutlay = RPIASummaryHelper.GetSumOutlay(rowObj);

            // Sommaire des " Classification ", on groupe par type de dossier
            List<RPIASummaryClassification> summaryMatterType = new List<RPIASummaryClassification>();
            // GroupBy emits groups in the order their first element appears, so sorting first puts
            // the groups in ascending matter type order.
            var groupMatterType = rowObj.OrderBy(x => x.MatterMatterType).GroupBy(x => x.MatterMatterType);
            
            foreach (var kv1 in groupMatterType)
            {
                var rowRecords = kv1.ToList();
                // The group label is read from the first row, which shares the group key with
                // every other row in the group.
                summaryMatterType.Add(new RPIASummaryClassification(rowRecords, rowRecords.First().MatterMatterType)
                {
                    ReportSumActivity = rpCount,
                    ReportSumInvoicableTime = rpSumInvoicableTime,
                    ReportSumNotInvoicableTime = rpSumNotInvoicableTime,
                    ReportSumProBonoTime = rpSumProBonoTime,
                    ReportSumTime = rpSumTime,
                    ReportSumHonoraire = rpsumHonoraire,
                    ReportSumHonoraireHourlyRateMatter = rpSumHonoraireHourlyRate,
                    ReportSumHonoraireFlatRateMatter = rpSumHonoraireFlatRate,
                    ReportSumOutlay = rpSumOutlay
                });

            }

            return summaryMatterType;
        }
    }
}
