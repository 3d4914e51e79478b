/*
 * Builds accounts-receivable statistics rows from client sub-ledger transactions. FetchData sets a
 * subtitle from the stats restrictions and the date range, then loads client-type transactions in
 * that range. The load is limited to the chosen matters and to the matter ids the context allows.
 * It emits one RpARStats per distribution entry whose actor passes GetActorIds. GetActorIds
 * applies an explicit actor choice first, then the current stats restriction, and otherwise
 * applies no actor filter.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARStatsReport : BaseReport, IReportBuilder
    {
        public ARStatsReport(Context context) : this(context, null)
        {
        }
        public ARStatsReport(Context context, DateRange range) : base(context)
        {
            this.Dates = range;
            this.Title = "Statistique";
            this.SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 221;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.DateRange | ReportBuilderParams.EmployeeChoice | ReportBuilderParams.MatterChoice;
        }
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The restriction text goes on the line above the dates. Trim drops the joining
            // newline when the restriction text or the date string is empty.
            this.SubTitle = this.GetDatesString();
            this.SubTitle = BTRpData.GetStatsRestrictionsSubTitle(this.Context) + Environment.NewLine + this.SubTitle;
            this.SubTitle = this.SubTitle.Trim();
            List<RpARStats> result = new List<RpARStats>();
            SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(this.Context);
            Criteria crit1 = new Criteria();
            crit1.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.IN));
            BTCriteria.AddDateRangeCriteria(crit1, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, this.Dates);
            this.AddMatterCriteria(crit1, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            // add restriction on id
            ICriteria crit2 = BTMatter.GetAllowedMatterIdsCriteria(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, this.Context);
            // Both criteria sets, the type, date and matter filters plus the allowed-matter
            // restriction, go into a single load.
            transactions.Load(BTCriteria.JoinCriteria(crit1, crit2));
            var actorIds = GetActorIds();
            // OfType skips anything in the collection that is not a ClientTransaction. Ordering by
            // Id keeps the row order stable between runs.
            foreach (ClientTransaction trans in transactions.OfType<ClientTransaction>().OrderBy(x => x.Id))
                foreach (var entry in trans.Distribution.Where(x => (actorIds == null || actorIds.Contains(x.ActorId))))
                    result.Add(new RpARStats(trans, entry));

            return result;
        }

        public override long GetCount()
        {
            return 0;
        }
        public override string DataName
        {
            get
            {
                return "Transactions";
            }
        }

        public HashSet<int> GetActorIds()
        {
            // An explicit employee choice overrides the stats restriction. An empty choice list
            // counts as no choice.
            if (this.ActorIds != null && this.ActorIds.Any())
            {
                return new HashSet<int>(this.ActorIds);
            }

            var stateRestrictionStats = Context.GetCurrentRestrictionStats();
            if (stateRestrictionStats != RestrictionLevel.None)
            {
                // The restriction level is turned into the concrete actor ids it permits for this
                // context.
                return new HashSet<int>(Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(stateRestrictionStats, Context));
            }

            // Returning null tells FetchData not to filter by actor.
            return null;
        }
    }
}
