/*
 * Builds the transaction detail rows for client and trust sub-ledger accounts and gives each row
 * running balances per matter. The rows are picked either by transaction ids, which come from the
 * constructor, the report parameters or the filter Criteria, or by a date range that FetchData
 * cuts down to an end date only. A matter filter is then added. GetReportParams and
 * SetReportParams move the ids, matter ids and dates into and out of a ReportParams object.
 * FetchData loads the transactions, turns them into RpARTransListItem rows, sorts them by matter,
 * date and id, and then fills in the running CAR and trust sums.
 */
using System.Data;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARTransListReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Holds the transaction ids for the id filter. Null means FetchData selects by date range
        /// instead.
        /// </summary>
        private IEnumerable<int> m_ObjectIds;

        public ARTransListReport(OBVATO.Core.DataObjects.Context context)
            : base(context)
        {
            Title = "Détail des transactions - Comptes clients et fidéicommis";
            SubTitle = "";
        }

        public ARTransListReport(OBVATO.Core.DataObjects.Context context, OBVATO.Utilities.Helpers.DateRange range)
            : base(context)
        {
            Dates = range;
            Title = "Détail des transactions - Comptes clients et fidéicommis";
            SubTitle = "";
        }
        public ARTransListReport(OBVATO.Core.DataObjects.Context context, IEnumerable<int> ids)
            : base(context)
        {
            ObjectIds = ids;
            Title = "Détail des transactions - Comptes clients et fidéicommis";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 209;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }

        public override ReportParams GetReportParams(OBVATO.Core.DataObjects.Context context)
        {
            ReportParams reportParams = base.GetReportParams(context);
            // Ids are copied only when the list is non-empty, so an empty list is treated the same
            // as no id filter.
            if ((ObjectIds != null) && (ObjectIds.Any()))
            {
                reportParams.Ids = ObjectIds.ToArray();
            }
            if ((MatterIds != null) && (MatterIds.Any()))
            {
                reportParams.MatterIds = MatterIds;
            }
            if (Dates != null)
            {
                reportParams.StartDate = Dates.Start;
                reportParams.EndDate = Dates.End;
            }
            return reportParams;
        }

        public override void SetReportParams(ReportParams reportParams)
        {
            base.SetReportParams(reportParams);
            // An empty or null Ids leaves the current ObjectIds unchanged instead of clearing it.
            if ((reportParams.Ids != null) && reportParams.Ids.Any())
            {
                ObjectIds = reportParams.Ids;
            }
            if ((reportParams.MatterIds != null) && reportParams.MatterIds.Any())
            {
                MatterIds = reportParams.MatterIds;
            }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Clearing the start leaves the date filter with only an end bound, so rows come from
            // every earlier period too. GetDatesString is called after this, so the subtitle is
            // built from the range without its start.
            Dates.Start = default(DateTime?); // Fetch until the end of the period

            if (string.IsNullOrEmpty(SubTitle))
            {
                SubTitle = GetDatesString();
            }
            var list = new List<RpARTransListItem>();

            var transactions = new SubLedgerTransactionCollection(this.Context);
            var crit = new Criteria();
            // Restricts the load to the union of the client and trust transaction types.
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, (BTSubLedgerTransaction.ClientTransactionTypes.Union(BTSubLedgerTransaction.TrustTransactionTypes).ToArray())));

            // Filter Criteria take priority and overwrite any ids set before. Empty Criteria give
            // null, which switches the load to the date path.
            if (Criteria != null)
            {
                ObjectIds = GetObjectIdsFromCriteria();
            }

            // Dates and ids are exclusive. When ids are present, the date range is not applied at
            // all.
            if (ObjectIds == null)
            {
                BTCriteria.AddDateRangeCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, Dates);
            }
            else
            {
                crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, ObjectIds.ToArray()));
            }

            AddMatterCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);


            transactions.Load(crit);
            // Only ClientTransaction and TrustTransaction instances become rows. Any other type
            // loaded here is dropped.
            foreach (var trans in transactions.OrderBy(x => x.Id))
            {
                if (trans is ClientTransaction) list.Add(new RpARTransListItem((ClientTransaction)trans));
                if (trans is TrustTransaction) list.Add(new RpARTransListItem((TrustTransaction)trans));
            }

            // This order is what the running sums below depend on: matter first, then date, then
            // id to break ties between transactions on the same date.
            list = list.OrderBy(x => x.MatterMatterId).ThenBy(x => x.TransactionTransDate).ThenBy(x => x.TransactionId).ToList();

            // Recalcul des soldes lors du changement de dossiers
            var byMatterIds = list.GroupBy(x => x.MatterMatterId);
            // One flag is computed for the whole list and copied onto every row. An empty list has
            // zero groups, so the flag is false.
            var hasOnlyOneMatter = byMatterIds.Count() == 1;

            foreach (var cgroup in byMatterIds)
            {
                // Both totals restart at zero for each matter. For example, CAR amounts of 100
                // then -40 give running values of 100 then 60.
                decimal carSum = 0;
                decimal trustSum = 0;

                foreach (var item in cgroup)
                {
                    carSum += item.SummaryCAR;
                    item.Summary.CAR_SumRunning = carSum;

                    trustSum += item.SummaryTrustBalance;
                    item.Summary.Trust_SumRunning = trustSum;

                    item.HasOnlyOneMatter = hasOnlyOneMatter;
                }
            }

            object ret = list;

            return ret;
        }

        /// <summary>
        /// Resolves the filter Criteria to transaction ids through the indexed sub-ledger
        /// collection. It returns null when there are no criteria.
        /// </summary>
        private IEnumerable<int> GetObjectIdsFromCriteria()
        {
            if ((Criteria == null) || (Criteria.Count == 0))
            {
                return null;
            }

            var indexSet = new IndexedSubLedgerTransactionCollection(Context);
            var ids = indexSet.GetIds(StandardAttributes.Id, Criteria, true);
            return ids;
        }


        public IEnumerable<int> ObjectIds
        {
            get
            {
                return m_ObjectIds;
            }

            set
            {
                if (!ReferenceEquals(m_ObjectIds, value))
                {
                    m_ObjectIds = value;
                }
            }
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "Transactions"; }
        }
    }
}
