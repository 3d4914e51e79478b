/*
 * Builds a two-level summary of recorded activities: per fee code, then per matter within that
 * fee. FetchData sorts by fee code and matter number, fetches rows from the base report, drops
 * rows without a fee code and computes report-wide totals on the rest. For each FeeCode group it
 * creates an outer RPIASummaryFeeMatter holding those totals and a fee node with the code, the
 * rate and the sums over the group. It also creates one matter node per MatterId, each summed by
 * RPIASummaryHelper.SetSums over its own rows.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Query.Configuration;
using OBVATO.Core.Types;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARRecordedFinancialActivitiesSummaryReportFeeMatter : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportFeeMatter(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1017;
        }
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            // Keys apply in order: fee code first, then matter number within the same fee.
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.FeeCode, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);

            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Retrait des enregistrement null
            rowObj = rowObj.Where(x => !string.IsNullOrEmpty(x.FeeCode)).ToList();

            // Counts distinct Ids among the remaining rows; rows with Ids 5, 5 and 7 give 2.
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
                
                // The outer entry holds only the report totals and the HasMatterRef flag. The fee
                // figures sit in the node assigned to Fee at the end of the loop.
                var feeMatter = new RPIASummaryFeeMatter() {
                    HasMatterRef = true,
                    ReportSumActivity = rpCount,
                    ReportSumInvoicableTime = rpSumInvoicableTime,
                    ReportSumNotInvoicableTime = rpSumNotInvoicableTime,
                    ReportSumProBonoTime = rpSumProBonoTime,
                    ReportSumTime = rpSumTime,
                    ReportSumHonoraireHourlyRateMatter = rpSumHonoraireHourlyRate,
                    ReportSumHonoraireFlatRateMatter = rpSumHonoraireFlatRate,
                    ReportSumHonoraire = rpSumHonoraire,
                    ReportSumOutlay = rpSumOutlay
                };

                // Fee-level node for this FeeCode group, which carries its own sums and the list
                // of matters.
                var actor = new RPIASummaryActorMatter_Fee();
                actor.HasMatterRef = true;
                
                actor.FeeCode = rowRecords.First().FeeCode;
                // Code and rate are read from the first row. If rows in the group had different
                // FeeRate values, only the first one is shown.
                actor.FeeRate = rowRecords.First().FeeRate;
                RPIASummaryHelper.SetSums(rowRecords, actor);

                actor.Matters = new List<RPIASummaryActorMatter_Matter>();

                // Every row needs a non-null Matter here, since MatterId is read from it. Matters
                // are grouped within this fee only, so one matter billed under two fees appears
                // under each.
                var group_Matter = kv.GroupBy(x => x.Matter.MatterId);
                foreach (var kv2 in group_Matter)
                {
                    var records = kv2.ToList();
                    var matter = new RPIASummaryActorMatter_Matter(records);
                    matter.Matter = records.First().Matter;
                    RPIASummaryHelper.SetSums(records, matter);

                    actor.Matters.Add(matter);
                }

                // The fee node is attached only after its Matters list is complete.
                feeMatter.Fee = actor;
                result.Add(feeMatter);
            }

            return result;
        }


    }
}
