/*
 * Produces the rows of a client journal report. FetchData builds criteria that limit sub-ledger
 * transactions to client types, then narrows them either by explicit ids or by date range and
 * matters. It loads the matches and wraps each client transaction in an RpARJournalDetail.
 * GetReportParams and SetReportParams carry ids, matter ids and dates to and from saved report
 * parameters. ObjectIds is shared state: the constructors or SetReportParams set it, and FetchData
 * replaces it whenever a filter is present, so a filter assigned before fetching takes precedence.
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
    /// <summary>
    /// Lists client ledger transactions only, one row each in id order, with no running balances.
    /// </summary>
    public class ARJournalDetailReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Null means there is no explicit selection, which sends FetchData down the date and
        /// matter path. A non-null list, even an empty one, selects the id path.
        /// </summary>
        private IEnumerable<int> m_ObjectIds;

        /// <summary>
        /// Only this constructor passes the base an unrestricted context obtained from
        /// PermissionManager instead of the caller's context, and it sets no dates or ids.
        /// </summary>
        public ARJournalDetailReport(OBVATO.Core.DataObjects.Context context)
            : base(OBVATO.Utilities.Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = "Journal detaillé";
            SubTitle = "";
        }
        public ARJournalDetailReport(OBVATO.Core.DataObjects.Context context, DateRange range)
            : base(context)
        {
            Dates = range;
            Title = "Journal detaillé";
            SubTitle = "";
        }

        public ARJournalDetailReport(OBVATO.Core.DataObjects.Context context, IEnumerable<int> ids)
            : base(context)
        {
            ObjectIds = ids;
            Title = "Journal detaillé";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 220;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds date range and matter choice to the base options, which FetchData applies
            // through Dates and MatterIds.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange | ReportBuilderParams.MatterChoice;
        }

        public override ReportParams GetReportParams(OBVATO.Core.DataObjects.Context context)
        {
            var reportParams = base.GetReportParams(context);
            // An empty id or matter list is not copied, so the saved parameters carry only a real
            // selection.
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
            // An empty incoming list leaves the current ids and matters as they are.
            if ((reportParams.Ids != null) && reportParams.Ids.Any())
            {
                ObjectIds = reportParams.Ids;
            }
            if ((reportParams.MatterIds != null) && reportParams.MatterIds.Any())
            {
                MatterIds = reportParams.MatterIds;
            }
        }

        public override Object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Constructors leave SubTitle empty, so the first fetch fills it from the dates and
            // later fetches keep that text.
            if (string.IsNullOrEmpty(SubTitle)) SubTitle = GetDatesString();

            var list = new List<RpARJournalDetail>();

            var transactionSet = new SubLedgerTransactionCollection(this.Context);
            var crit = new Criteria();
            // Only client transaction types are loaded here, unlike the combined client and trust
            // listing.
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.In));

            // A non-empty filter replaces ids passed to the constructor; an empty one yields null
            // and the date path is used.
            if (Criteria != null)
            {
                ObjectIds = GetObjectIdsFromCriteria();
            }

            // Date and matter filters apply only when no ids are given; explicit ids are loaded
            // regardless of matter.
            if (ObjectIds == null)
            {
                AddDateRangeCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
                AddMatterCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            }
            else
            {
                // The In operator limits the load to exactly the given ids, still combined with
                // the client type criterion.
                crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, ObjectIds.ToArray(), Criterion.Operators.In));
            }

            transactionSet.Load(crit);
            // OfType drops anything that is not a ClientTransaction even if its type matched the
            // criterion.
            foreach (var trans in transactionSet.OfType<ClientTransaction>().OrderBy(x => x.Id))
            {
                list.Add(new RpARJournalDetail(trans));
            }

            Object ret = list;

            return ret;
        }

        private IEnumerable<int> GetObjectIdsFromCriteria()
        {
            if ((Criteria == null) || (Criteria.Count == 0))
            {
                return null;
            }

            // Ids come from the indexed transaction collection matched against the user's filter,
            // and FetchData then uses them as an id list.
            var indexSet = new IndexedSubLedgerTransactionCollection(Context);
            var ids = indexSet.GetIds(StandardAttributes.Id, Criteria, true);
            return ids;
        }

        public override long GetCount()
        {
            // Returns 0 whatever the data, since no count is computed here.
            return 0;
        }

        public override string DataName
        {
            get { return "Transactions"; }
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
    }
}
