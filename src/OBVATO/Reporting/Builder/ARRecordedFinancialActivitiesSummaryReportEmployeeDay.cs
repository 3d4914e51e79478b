/*
 * Builds a per-employee, per-day summary of recorded activities. FetchData sorts by employee name
 * and occurrence date, fetches rows from the base report, drops rows without a FromDate and
 * computes report-wide totals on what remains. The rows are then grouped by ActorId. Each actor
 * gets an outer RPIASummaryActorDay holding the report totals and an actor node summed by
 * RPIASummaryHelper.SetSums over its rows. It also gets one day node per calendar date, each
 * summed over that day's rows.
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
    public class ARRecordedFinancialActivitiesSummaryReportEmployeeDay : ARRecordedFinancialActivityReport, IReportBuilder
    {
        public ARRecordedFinancialActivitiesSummaryReportEmployeeDay(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1015;
        }
        public override int GetParentSystemId()
        {
            return 1006;
        }

        public override Object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            // Employee name is the primary key, and occurrence date orders the rows within each
            // name.
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.OccurredOn, SortOrder.Ascending);

            var rowObj = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            // Retrait des enregistrement null
            rowObj = rowObj.Where(x => x.FromDate != null).ToList();

            // Counts distinct Ids among the dated rows only.
            var rpCount = rowObj.GroupBy(x => x.Id).Count();
            var rpSumInvoicableTime = RPIASummaryHelper.GetSumTimeInvoicableOnly(rowObj);
            var rpSumNotInvoicableTime = RPIASummaryHelper.GetSumTimeNonInvoicableOnly(rowObj);
            var rpSumProBonoTime = RPIASummaryHelper.GetSumTimeProBonoOnly(rowObj);
            var rpSumTime = RPIASummaryHelper.GetSumTime(rowObj);
            var rpSumHonoraireHourlyRate = RPIASummaryHelper.GetSumHonoraryHourlyRate(rowObj);
            var rpSumHonoraireFlatRate = RPIASummaryHelper.GetSumHonoraryFlatRate(rowObj);
            var rpsumHonoraire = RPIASummaryHelper.GetSumHonorary(rowObj);
            var rpSumOutlay = RPIASummaryHelper.GetSumOutlay(rowObj);

            List<RPIASummaryActorDay> ar = new List<RPIASummaryActorDay>();

            var group_Actor = rowObj.GroupBy(x => x.ActorId);
            foreach (var kv in group_Actor)
            {
                var rowRecords = kv.ToList();

                RPIASummaryActorDay data = new RPIASummaryActorDay();
                data.ReportSumActivity = rpCount;
                data.ReportSumInvoicableTime = rpSumInvoicableTime;
                data.ReportSumNotInvoicableTime = rpSumNotInvoicableTime;
                data.ReportSumProBonoTime = rpSumProBonoTime;
                data.ReportSumTime = rpSumTime;
                data.ReportSumHonoraireHourlyRateMatter = rpSumHonoraireHourlyRate;
                data.ReportSumHonoraireFlatRateMatter = rpSumHonoraireFlatRate;
                data.ReportSumHonoraire = rpsumHonoraire;
                data.ReportSumOutlay = rpSumOutlay;

                var actor = new RPIASummaryActorDay_Actor();
                // Actor details come from the first row of the ActorId group.
                actor.Actor = rowRecords.First().Actor;

                RPIASummaryHelper.SetSums(rowRecords, actor);

                actor.Days = new List<RPIASummaryActorDay_Day>();

                // Grouping on .Date drops the time of day: rows at 09:00 and 16:30 on the same
                // date fall into one day node.
                var group_Date = kv.GroupBy(x => x.FromDate.Value.Date);
                foreach(var kv2 in group_Date) {
                    var records = kv2.ToList();
                    var day = new RPIASummaryActorDay_Day(records);
                    // The day is read back from the first row's date, which equals the group key.
                    day.Date = records.First().FromDate.Value.Date;
                    RPIASummaryHelper.SetSums(records, day);

                    actor.Days.Add(day);
                }

                data.Actor = actor;
                ar.Add(data);
            }

            return ar;
        }


    }
}
