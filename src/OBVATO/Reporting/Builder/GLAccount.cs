/*
 * Builds data for three general-ledger reports: a list of accounts, a list of transactions, and a
 * per-account detail with opening balances and running totals. Each builder inherits from
 * BaseReport, and FetchData is where the records are loaded. A caller can limit the records by
 * setting ObjectIds; if it is null, the builder loads the whole set or filters by the inherited
 * Dates range. FetchData returns a list of reporting row objects, which the report is expected to
 * find under the name given by DataName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Extensions;
using OBVATO.Core.Dates;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Enums;
using OBVATO.Core.Expressions;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Lists accounts without computing any balances.
    /// </summary>
    public class GLAccountListReport : Reporting.Builder.BaseReport, IReportBuilder
    {
        public GLAccountListReport(Context context) : base(context)
        {

            Title = "Plan comptable"; SubTitle = "";
        }

        public GLAccountListReport(Context context, IEnumerable<int> ids) : this(context)
        {
            ObjectIds = ids;
        }

        public override int GetReportSystemId() => 216;
         

        private IEnumerable<int> m_ObjectIds = null;
        public IEnumerable<int> ObjectIds
        {
            get => m_ObjectIds;
            set
            {
                if (m_ObjectIds != value)
                {
                    m_ObjectIds = value;
                }
            }
        }

        /// <summary>
        /// A null ObjectIds loads every account. Otherwise only the listed ids are loaded, through
        /// an In criterion on the object id.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            GLAccountCollection GLAccounts = new GLAccountCollection(Context);
            if (m_ObjectIds != null)
            {
                GLAccounts.Load(new Criterion(LedgerEntity.GLAccount, StandardAttributes.OID, m_ObjectIds.ToArray(), Criterion.Operators.In), 0, 0);
            }
            else
            {
                GLAccounts.Load();
            }
            // Every account is wrapped with 0M as its second constructor argument, so this method
            // does no balance work.
            List<RpGLAccount>? ret = GLAccounts.Select(x => new RpGLAccount(x, 0M)).ToList();

            return ret;
        }

        /// <summary>
        /// Returns 0 for every report; no count is computed.
        /// </summary>
        public override long GetCount() => 0;

        public override string DataName => "Accounts";
    }

    public class GLTransactionListReport : Reporting.Builder.BaseReport, IReportBuilder
    {
        public GLTransactionListReport(Context context) : this(context, null)
        {
        }

        public GLTransactionListReport(Context context, IEnumerable<int>? ids) : base(context)
        {
            ObjectIds = ids;
            Title = "Journal Général"; SubTitle = "";
        }

        public override int GetReportSystemId() => Classes.ReportSystemIds.GLTransactionList;
 
        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.DateRange;


        private IEnumerable<int>? m_ObjectIds = null;
        public IEnumerable<int>? ObjectIds
        {
            get => m_ObjectIds;
            set
            {
                if (m_ObjectIds != value)
                {
                    m_ObjectIds = value;
                }
            }
        }

        /// <summary>
        /// SubTitle is filled from the date range only when it is empty, so a subtitle the caller
        /// sets beforehand is kept.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (String.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();
            List<RpGLTransaction> ret = [];

            GLTransactionCollection transactions = new GLTransactionCollection(Context);
            
            Criteria criteria = new Criteria();
            // The two filters exclude each other. Without ids, only the date range applies. With
            // ids, the dates are ignored and IncludeTrustTransaction is turned on, which happens
            // only in this branch.
            if (ObjectIds == null)
            {
                BTCriteria.AddDateRangeCriteria(criteria, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate, Dates);
            }
            else
            {
                transactions.IncludeTrustTransaction = true;
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, StandardAttributes.OID, ObjectIds.ToArray(), Criterion.Operators.In));
            }
            transactions.Load(criteria, 0, 0);

            // The transaction number is added to the title only when exactly one id was requested
            // and exactly one transaction loaded.
            if (ObjectIds != null && ObjectIds.Count() == 1 && transactions.Count == 1)
            {
                Title = "Journal Général - " + transactions.First().Number;
            }

            ret = transactions.Select(x => new RpGLTransaction(x)).ToList();

            return ret;
        }

        public override long GetCount() => 0;

        public override string DataName => "Trans";
    }

    public class GLAccountDetailsReport : Reporting.Builder.BaseReport, IReportBuilder
    {
        public GLAccountDetailsReport(Context context) : this(context, null)
        {

        }

        public GLAccountDetailsReport(Context context, IEnumerable<int>? ids) : base(context)
        {
            ObjectIds = ids;
            Title = JCReportingStrings.GLAccountDetailedListReportTitle; SubTitle = "";
        }

        public override int GetReportSystemId() => Classes.ReportSystemIds.GLAccountDetails;

        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.DateRange;

        private IEnumerable<int>? m_ObjectIds = null;
        public IEnumerable<int>? ObjectIds
        {
            get => m_ObjectIds;
            set
            {
                if (m_ObjectIds != value)
                {
                    m_ObjectIds = value;
                }
            }
        }

        private bool m_TrustAccountOnly = false;
        public bool TrustAccountOnly
        {
            get => m_TrustAccountOnly;
            set
            {
                if (m_TrustAccountOnly != value)
                {
                    m_TrustAccountOnly = value;
                }
            }
        }

        /// <summary>
        /// The date-range text is put in front of whatever SubTitle already holds.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;

            List<RpGLAccountDetails> ret = [];

            GLAccountCollection GLAccounts = new GLAccountCollection(Context);

            Criteria criteria = new Criteria();
            // Explicit ids take precedence and ignore TrustAccountOnly. Without ids, the choice is
            // either trust-category accounts only or every account outside that category.
            if (m_ObjectIds != null)
            {
                criteria.Add(new Criterion(LedgerEntity.GLAccount, StandardAttributes.OID, m_ObjectIds.ToArray(), Criterion.Operators.In));
            }
            else if (TrustAccountOnly)
            {
                criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.Equal));
            }
            else  // ie not trust account
            {
                criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.Different));
            }
            GLAccounts.Load(criteria, 0, 0);
            // Loaded once for the whole date range and shared by every account in the loop below.
            List<OBVATO.Core.DataObjects.GLTransaction> virtualTransactions = BTGL.GetBNRVirtualTransactions(Context, Dates);

            foreach (GLAccount account in GLAccounts.OrderBy(x => x.Number))
            {
                RpGLAccountDetails rv = new RpGLAccountDetails(account);
                decimal opening = 0M;
                // With no start date, the opening balance stays 0.
                if (Dates.Start.HasValue)
                {
                    opening = account.GetBalance(Dates.Start.Value, true, GLBalanceKind.Default);
                }
                    
                // The signed opening is split into two columns. For example, 200 goes to
                // OpeningDebit as 200, and -150 goes to OpeningCredit as 150.
                if (opening.AmountIsPositive()) 
                    rv.OpeningDebit = opening;
                else 
                    rv.OpeningCredit = Math.Abs(opening);

                // The sign is flipped for accounts whose normal balance is a credit. For example,
                // an opening of -150 on a credit-normal account becomes 150.
                rv.OpeningNormalized = rv.AccountNormalBalanceIsDebit? opening : -opening;

                // Real postings for this account are loaded within the same date range and added
                // in date, then id, order.
                GLPostingCollection postings = new GLPostingCollection(Context);
                criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, account.Id, Criterion.Operators.Equal));
                BTCriteria.AddDateRangeCriteria(criteria, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, Dates);
                postings.Load(criteria, 0, 0);
                
                foreach (GLPosting p in postings.OrderBy(x => x.TransactionDate).ThenBy(x => x.Id))
                {
                    RpPostingAndTransRow row = new RpPostingAndTransRow(p);
                    rv.Details.Add(row);
                }
                foreach (GLTransaction trans in virtualTransactions)
                {
                    // Only the first posting in each virtual transaction that hits this account is
                    // used.
                    GLPosting? joinPosting = trans.Postings.FirstOrDefault(x => x.AccountId == account.Id);
                    if (null != joinPosting)
                    {
                        RpPostingAndTransRow row = new RpPostingAndTransRow(joinPosting);
                        // Int32.MaxValue sorts the virtual row after every real posting on the
                        // same date in the running-total ordering below.
                        row.Id = Int32.MaxValue;
                        row.TransType = "";
                        rv.Details.Add(row);
                    }
                }
                // The running total starts at the normalized opening and is accumulated in
                // date-then-id order. For example, an opening of 100 followed by rows of 20 and -5
                // gives 120 and then 115. The Details list itself keeps its insertion order; only
                // the sums follow the sorted order.
                decimal running = rv.OpeningNormalized;
                foreach (var row in from r in rv.Details orderby r.TransDate, r.Id select r)
                {
                    running += row.Normalized;
                    row.Normalized_SumRunning = running;
                }

                ret.Add(rv);
            }
            return ret;
        }

        public override long GetCount() => 0;

        public override string DataName => "Accounts";
    }

}
