/*
 * Produces trust register rows. FetchData loads trust-type sub-ledger transactions for the
 * report's dates and matters and attaches their matters, metadata, intervenors and
 * classifications. It wraps each TrustTransaction in an RpTrustRegister sorted by date, then id,
 * and fills in totals, running balances and a per-account mask flag. Rows are updated in place, so
 * the returned list carries every computed value. As in the trust journal, the base report gets
 * the context from PermissionManager's GetUnrestrictedContext, but no filter is added on
 * MainAccountId.
 */
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.SYRANOR;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;

using System.Threading;
using OBVATO.Core.Caching.Events;

namespace OBVATO.Reporting.Builder
{
    public class TrustRegistereport : BaseReport, IReportBuilder
    {
        #region VARIABLES
        private IEnumerable<int> m_ObjectIds;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public TrustRegistereport(Context context)
            : this(context, null)
        { }

        public TrustRegistereport(Context context, IEnumerable<int> ids)
            : base(Utilities.Singleton<Core.BusinessTools.PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            this.Title = "Rapport fidéicommis";
            this.SubTitle = "";
        }
        #endregion CONSTRUCTORS

        #region METHODS
        public override int GetReportSystemId()
        {
            return 224;
        }

        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            this.SubTitle = this.GetDatesString();

            var trans = new SubLedgerTransactionCollection(this.Context);
            var crit = new Criteria();
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.TrustTransactionTypes, Criterion.Operators.InList));
            BTCriteria.AddDateRangeCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate,
            this.Dates);
            this.AddMatterCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            trans.Load(crit);

            // Related data is loaded in layers, each built from what the previous step attached.
            // Transactions give matters, matters give intervenors, and intervenors give
            // classifications. Each Load is followed by its Assign before the rows are built
            // below.
            var matters = trans.LoadMatters();
            trans.AssignMatters(matters);
            var metas = trans.LoadRelatedMetaDatas();
            trans.AssignMetaDatas(metas);
            var intervs = matters.LoadRelatedIntervenors();
            matters.AssignIntervenors(intervs);
            metas = matters.LoadRelatedMetaDatas();
            matters.AssignMetaDatas(metas);
            var cits = intervs.LoadRelatedClassifications();
            intervs.AssignClassifications(cits);

            var list = trans
                .OfType<TrustTransaction>()
                .Select(x => new RpTrustRegister(x))
                .OrderBy(x => x.TransactionTransDate)
                .ThenBy(x => x.TransactionTransId)
                .ToList();

            // Every row receives this same figure, the sum of DetailTotal over the whole list, not
            // a per-row running value.
            var trustRunningTotalBalance = list.Sum(x => x.DetailTotal);
            // GroupBy keeps the list's date-then-id order inside each group, so the running
            // balances below accumulate chronologically. For example, an account with 100 then -40
            // gets AccountRunningBalance 100 and 60, and AccountTotal 60 on both rows.
            foreach (var groupAcc in list.GroupBy(x => x.TransactionAccountId))
            {
                var accountRunningBalance = 0m;
                var accountTotal = groupAcc.Sum(x => x.DetailTotal);
                // The mask flag is read from the account's first row only, and below it can only
                // go from true to false. An account whose first row is false stays false.
                var mask = groupAcc.First().TransactionAccountMaskIfBalanceIsZero;
                var currentMask = mask;

                foreach (var row in groupAcc)
                {
                    row.TrustTotal = trustRunningTotalBalance;
                    row.AccountTotal = accountTotal;

                    accountRunningBalance += row.DetailTotal;
                    row.AccountRunningBalance = accountRunningBalance;
                }

                // Each matter within the account keeps its own running balance, restarting at zero
                // for every matter.
                foreach (var groupMatt in groupAcc.GroupBy(x => x.DetailMatterMatterId))
                {
                    var matterAccountRunningBalance = 0m;
                    foreach (var detail in groupMatt)
                    {
                        matterAccountRunningBalance += detail.DetailTotal;
                        detail.MatterAccountRunningBalance = matterAccountRunningBalance;
                    }

                    // A matter whose totals, fees and settlements each sum to zero, for example a
                    // deposit of 50 and a withdrawal of 50, leaves the mask on. Once the mask is
                    // off, the sums are no longer checked.
                    if (currentMask && (groupMatt.Sum(x => x.DetailTotal).AmountIsNotZero() || groupMatt.Sum(x => x.DetailFee).AmountIsNotZero() || groupMatt.Sum(x => x.DetailSettlement).AmountIsNotZero()))
                    {
                        // As soon as a single balance != 0, the account is no longer masked
                        currentMask = false;
                    }
                }

                // Only update when values are different
                if (currentMask != mask)
                {
                    // Writes the recomputed flag to every row of the account, so all its rows
                    // agree, including any that differed from the first row.
                    foreach (var row in groupAcc)
                    {
                        row.TransactionAccountMaskIfBalanceIsZero = currentMask;
                    }
                }
            }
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
