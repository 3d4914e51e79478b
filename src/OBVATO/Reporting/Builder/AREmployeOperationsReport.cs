/*
 * Builds a per-employee, per-day activity summary for the chosen period and matters. FetchData
 * empties the shared OpsDictionary cache and then makes two passes: time entries add hours, and
 * client sub-ledger transactions add invoiced, credited, written-off, cancelled and paid figures
 * for each distribution share. Both passes get their row from GetData, which keys rows by
 * OperationKey, so operations of the same actor on the same day add into one row. The rows are
 * then sorted and returned as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;


namespace OBVATO.Reporting.Builder
{
    public class AREmployeOperationsReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Cache of one data row per actor and calendar day, filled through GetData.
        /// </summary>
        Dictionary<OperationKey, RpAREmployeOperations> OpsDictionary = new Dictionary<OperationKey, RpAREmployeOperations>();

        public AREmployeOperationsReport(Context context) : base(context)
        {

        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.AREmployeOperations;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adding DateRange lets a period be chosen, which the AddDateRangeCriteria calls in
            // FetchData use.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Ops"; } }

        /// <summary>
        /// One row per employee and day of the period, for the chosen matters: the hours entered
        /// (billable or not, from the time entries), and from the distributions of the client
        /// transactions the hours and amount invoiced with their adjustment, the credits, the
        /// written-off fees, the work in progress cancelled and the payments. Rows by day, then by
        /// employee name.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // Without this, a second fetch on the same instance would add onto the totals of the
            // first.
            OpsDictionary.Clear();

            var timeCriteria = new Criteria();
            // Only the date is filtered here; the matter filter is applied to the activities
            // below.
            AddDateRangeCriteria(timeCriteria, EventEntity.ActivityTime, ActivityTimeAttributes.OccurredOn);
            var times = new ActivityTimeCollection(Context);
            times.Load(timeCriteria);
            var activityIds = times.Select(x => x.ActivityId).Distinct().ToArray();
            var activities = new Dictionary<int, Activity>();
            // When no time entries are found, the activity query is skipped rather than sent with
            // an empty In list.
            if (activityIds.Length > 0)
            {
                var activityCriteria = new Criteria();
                activityCriteria.Add(new Criterion(EventEntity.Activity, StandardAttributes.Id, activityIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                // Activities outside the chosen matters are not loaded, so their time entries fail
                // the TryGetValue below and are skipped.
                AddMatterCriteria(activityCriteria, EventEntity.Activity, ActivityAttributes.MatterId);
                var loaded = new ActivityCollection(Context);
                loaded.Load(activityCriteria);
                foreach (Activity activity in loaded)
                    activities[activity.Id] = activity;
            }
            // Undated entries are skipped because they cannot be given a day key.
            foreach (ActivityTime time in times.Where(x => x.OccurredOn.HasValue))
            {
                Activity activity;
                if (!activities.TryGetValue(time.ActivityId, out activity))
                    continue;
                var row = GetData(time.OccurredOn.Value, time.ActorId);
                // An activity with no definition counts as not invoicable.
                if (activity.Definition != null && activity.Definition.IsFacturable)
                    row.HourInvoicable += time.ElapsedTime;
                else
                    row.HourNotInvoicable += time.ElapsedTime;
            }

            var transCriteria = new Criteria();
            transCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            AddDateRangeCriteria(transCriteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
            AddMatterCriteria(transCriteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            var transactions = new SubLedgerTransactionCollection(Context);
            transactions.Load(transCriteria);
            // OfType keeps only ClientTransaction instances, and undated ones are skipped.
            foreach (ClientTransaction trans in transactions.OfType<ClientTransaction>().Where(x => x.TransDate.HasValue))
            {
                foreach (SubLedgerDistribution share in trans.Distribution)
                {
                    // The row is fetched before the switch, so a share whose type matches no case
                    // still creates an all-zero row for that actor and day. A transaction with
                    // several shares feeds several rows.
                    var row = GetData(trans.TransDate.Value, share.ActorId);
                    switch (trans.TransType)
                    {
                        case SubLedgerTransactionType.Invoice:
                            // Invoice figures are added with their stored sign, unlike the cases
                            // below.
                            row.HourInvoiced += share.BilledHour;
                            row.MntInvoiced += share.BilledHourMnt;
                            row.MntAdjustement += share.BilledAjustementMnt;
                            break;
                        case SubLedgerTransactionType.Credit:
                            // Math.Abs makes the amount positive whatever sign is stored, e.g. a
                            // share of -250 adds 250.
                            row.MntCredited += Math.Abs(share.TotalMnt);
                            break;
                        case SubLedgerTransactionType.Radiation:
                            row.MntRadiation += Math.Abs(share.TotalMnt);
                            break;
                        case SubLedgerTransactionType.CancelWIP:
                            row.HourTECCanceled += Math.Abs(share.BilledHour);
                            row.MntTECCanceled += Math.Abs(share.TotalMnt);
                            break;
                        case SubLedgerTransactionType.Payment:
                        case SubLedgerTransactionType.MultiPayment:
                        case SubLedgerTransactionType.ExternalPayment:
                            row.MntPaid += Math.Abs(share.TotalMnt);
                            break;
                    }
                }
                // Cancellation is checked only after each whole transaction, and only in this
                // pass; the rows built so far are still sorted and returned.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    break;
            }

            // Rows on the same day are ordered by employee name.
            return OpsDictionary.Values.OrderBy(x => x.Date).ThenBy(x => x.ActorFullName).ToList();
        }

        /// <summary>
        /// Returns the cached row for the day and actor, creating and storing it on first request
        /// so repeated operations accumulate in one row.
        /// </summary>
        private RpAREmployeOperations GetData(DateTime date, int actorId)
        {
            // Building the key drops the time of day, so 9:00 and 16:30 on one day give the same
            // key.
            OperationKey key = new OperationKey(date, actorId);
            RpAREmployeOperations data = null;
            if (!OpsDictionary.TryGetValue(key, out data))
            {
                // The new row receives the date as passed, with its time, not the truncated key
                // date.
                data = new RpAREmployeOperations(actorId, date, Context);
                OpsDictionary[key] = data;
            }
            return data;
        }
    }
    /// <summary>
    /// Key of the operations cache; default struct equality compares both fields.
    /// </summary>
    internal struct OperationKey
    {
        /// <summary>
        /// Readonly fields keep the key unchanged while it is stored in the dictionary, so its hash
        /// stays valid.
        /// </summary>
        private readonly int m_ActorId;
        private readonly DateTime m_Date;

        public OperationKey(DateTime date, int actorId)
        {
            // Time of day is dropped so all operations of the same day share one key.
            m_Date = date.Date;
            m_ActorId = actorId;
        }

        public int ActorId { get { return m_ActorId; } }
        public DateTime Date { get { return m_Date; } }

    }
}
