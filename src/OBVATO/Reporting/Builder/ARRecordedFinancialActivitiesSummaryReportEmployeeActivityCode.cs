/*
 * Builds a two-level summary of recorded activities: per employee, then per activity code within
 * that employee. FetchData sorts by employee name and definition code, fetches rows from the base
 * report, computes report-wide totals once and groups the rows by ActorId. For each actor it
 * creates three things. The first is an outer entry holding the report totals. The second is an
 * actor node whose sums come from RPIASummaryHelper.SetSums over that actor's rows. The third is
 * one code node per distinct Code among those rows, each summed the same way. Grand, actor and
 * code figures are therefore computed over nested subsets of the same row list.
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
    public class ARRecordedFinancialActivitiesSummaryReportEmployeeActivityCode : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportEmployeeActivityCode(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1013;  
        }
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Sort keys are added in priority order: employee name first, then definition code
            // within the same name.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.DefinitionCode, SortOrder.Ascending);

            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Report-wide activity count, with each distinct Id counted once.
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

            var group_Actor = rowObj.GroupBy(x => x.ActorId);
            foreach (var kv in group_Actor)
            {
                var rowRecords = kv.ToList();
                // The outer entry carries only the report totals and flags. Its per-actor figures
                // live in the nested actor node assigned at the end of the loop.
                var all = new RPIASummaryActorActivityCode()
                {
                    HasActorRef = true,
                    HasCodeRef = true,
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

                var actor = new RPIASummaryActorActivityCode_Actor();
                actor.HasActorRef = true;
                actor.HasCodeRef = true;
                // Actor details come from the first row, since every row in the group has the same
                // ActorId.
                actor.Actor = rowRecords.First().Actor;
                RPIASummaryHelper.SetSums(rowRecords, actor);

                actor.Codes = new List<RPIASummaryActorActivityCode_ActivityCode>();

                // Grouping kv rather than the whole row list keeps the codes scoped to this actor,
                // so a code used by two employees appears once under each.
                var group_Codes = kv.GroupBy(x => x.Code);
                foreach (var kv2 in group_Codes)
                {
                    var records = kv2.ToList();
                    var code = new RPIASummaryActorActivityCode_ActivityCode(records);
                    code.Code = records.First().Code;
                    // The description is taken from the first row of the code group. If rows with
                    // the same Code carried different descriptions, only the first one would show.
                    code.CodeDescription = records.First().CodeDescription;
                    RPIASummaryHelper.SetSums(records, code);

                    actor.Codes.Add(code);
                }

                // The actor node is attached only after its Codes list is complete.
                all.Actor = actor;
                result.Add(all);
            }

            return result;
        }
    }
}
