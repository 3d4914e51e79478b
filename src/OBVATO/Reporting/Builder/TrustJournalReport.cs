/*
 * Produces the trust journal rows. FetchData filters sub-ledger transactions to trust types, the
 * report's date range and its matter selection. It turns each TrustTransaction into an
 * RpTrustJournal and computes a running balance per trust account. The base report receives the
 * context returned by PermissionManager's GetUnrestrictedContext instead of the caller's. Its
 * parent system id, 224, is the id TrustRegistereport reports as its own.
 */
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.SYRANOR;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;

using System.Data;
using System.Threading;
using OBVATO.Core.Caching.Events;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core;
using static Stimulsoft.Report.StiOptions.Engine;
using OBVATO.Core.Data;

namespace OBVATO.Reporting.Builder
{
    public class TrustJournalReport : BaseReport, IReportBuilder
    {
        #region VARIABLES
        private IEnumerable<int> m_ObjectIds;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public TrustJournalReport(Context context)
            : this(context, null)
        { }

        public TrustJournalReport(Context context, IEnumerable<int> ids)
            : base(Utilities.Singleton<Core.BusinessTools.PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            this.Title = "Rapport fidéicommis";
            this.SubTitle = "";
        }
        #endregion CONSTRUCTORS

        #region METHODS
        public override int GetReportSystemId()
        {
            return 223;
        }

        public override int GetParentSystemId()
        {
            return 224;
        }

        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The subtitle is rebuilt from the current Dates on every fetch, so dates set after
            // construction appear in it.
            this.SubTitle = this.GetDatesString();

            var trans = new SubLedgerTransactionCollection(this.Context);
            var crit = new Criteria();

            // trust transactions
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.TrustTransactionTypes, Criterion.Operators.InList));
            // exclude opening
            if (MatterIds == null)
            {
                // Without a matter filter, rows with no trust account (the account the journal
                // groups by) are dropped, which excludes openings; with a matter filter they are kept.
                crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MainAccountId, null, Criterion.Operators.IsNotNull));
            }

            // Restricts TransDate to the report's Dates range.
            BTCriteria.AddDateRangeCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate,
            this.Dates);

            // Matter filtering is left to the base class. MatterIds, tested above, decides both
            // the opening exclusion and the flag passed to each RpTrustJournal.
            this.AddMatterCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);

            trans.Load(crit);

            // OfType drops any loaded row that is not a TrustTransaction. The sort keeps each
            // account's rows together, oldest first with the transaction id breaking ties, so the
            // returned list reads as a journal grouped by account.
            var list = trans
                .OfType<TrustTransaction>()
                .Select(x => new RpTrustJournal(x, this.MatterIds == null))
                .OrderBy(x=>x.TransactionAccountId) // needed for the groupby
                .ThenBy(x=>x.TransactionTransDate)
                .ThenBy(x=>x.TransactionTransId)
                .ToList();

            // Group by account
            var currentBalance = 0m;

            foreach (var group in list.GroupBy(x => x.TransactionAccountId))
            {
                // The balance restarts at zero for each account. For example, account rows of 100,
                // -30 and 20 get running sums of 100, 70 and 90, and the next account starts again
                // from its own first amount.
                currentBalance = 0;
                foreach (var detail in group
                    .OrderBy(x => x.TransactionTransDate)
                    .ThenBy(x => x.TransactionTransId))
                {
                    // The rows here are the same objects held in list, so setting the sum updates
                    // the rows that are returned.
                    currentBalance += detail.Normalized;
                    detail.NormalizedAccount_SumRunning = currentBalance;
                } // loop details in account
            } // loop account in journal
            return list;
        } // FetchData

        public override long GetCount()
        {
            return 0;
        } // GetCount
        #endregion METHODS

        #region PROPERTIES

        public override string DataName
        {
            get { return "Trans"; }
        }

        public IEnumerable<int> ObjectIds
        {
            get
            {
                return m_ObjectIds;
            }
            set
            {
                if (this.m_ObjectIds != value)
                {
                    this.m_ObjectIds = value;
                }
            }
        }
        #endregion PROPERTIES

    } // CLASS
} //NAMESPACE
