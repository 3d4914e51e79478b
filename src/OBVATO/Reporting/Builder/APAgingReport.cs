/*
 * Builds two accounts-payable reports on the shared BaseReport framework. APAgingReport pages
 * through account aging rows as of the end date, 10000 rows per call, loads each page's matters
 * with their intervenors, classifications and actors, and turns each row into a report item next
 * to text labels for the aging intervals. APAcountingReport selects sub-ledger transactions either
 * by explicit ids or by supplier type, date range and matter, then follows them to their GL
 * transactions and postings. It optionally adds balancing postings for deposits, nets the postings
 * per account, groups the accounts by category and appends a computed surplus line under equity.
 * Both FetchData methods change instance state (SubTitle, PresetCriteria, ObjectIds), so a later
 * call on the same instance starts from the values an earlier call left behind.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Data.JCDA;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Aging report whose rows are matters with per-interval amounts, the totals and the last
    /// invoice and payment values returned by BTAccountAging.
    /// </summary>
    public class APAgingReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Extra filter passed to both the aging count and the aging fetch. When it is null,
        /// FetchData builds one and stores it here, so later calls on the same instance reuse that
        /// filter.
        /// </summary>
        public ICriteria PresetCriteria { get; set; }

        /// <summary>
        /// Constructor using an unrestricted context.
        /// </summary>
        /// <param name="context"></param>
        public APAgingReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = JCReportingStrings.APAgingReportModalTitle;
        }
        /// <summary>
        /// Gets report system id.
        /// </summary>
        /// <returns></returns>
        public override int GetReportSystemId()
        {
            return 251;
        }

        /// <summary>
        /// Gets Report params needed for building report.
        /// </summary>
        /// <returns></returns>
        public override ReportBuilderParams GetAvailableParams()
        {
            // Only DateEnd is added to the base flags, because aging is computed as of Dates.End
            // alone.
            return base.GetAvailableParams() | ReportBuilderParams.DateEnd;
        }

        /// <summary>
        /// Fetch data for selected report.
        /// </summary>
        /// <param name="progress">IJC Progress. Could be null.</param>
        /// <param name="cancellationToken">Cancellation toke. Could be null.</param>
        /// <returns></returns>
        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var data = new RpAPMatterAging();
            var items = new List<RpAPMatterAgingItem>();
            var intervals = new List<string>();
            // The dates string is prepended to whatever SubTitle holds, so each FetchData call on
            // the same instance adds it again.
            SubTitle = GetDatesString() + Environment.NewLine+ SubTitle;
            // Each interval is a pair, and a zero upper bound marks the open-ended last bucket.
            // For example, (30, 60) is formatted with TxtAging_X_to_Y using 30 and 60, while (90,
            // 0) uses TxtAgingMore_X with 90.
            var collection = BTAccountAging.GetIntervals(Context);
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    string itemTxt = item.Item2 != 0 ?
                        string.Format(JCReportingStrings.TxtAging_X_to_Y, item.Item1, item.Item2)
                        : string.Format(JCReportingStrings.TxtAgingMore_X, item.Item1);
                    intervals.Add(itemTxt);
                }
            }
            // With no preset filter, the filter restricts to the chosen matter ids when there are
            // any. Otherwise BTMatter builds a filter that excludes matters of type 18.
            if (PresetCriteria == null)
            {
                var matCriteria = new Criteria();
                if (MatterIds != null && MatterIds.Any())
                {
                    AddMatterCriteria(matCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
                    PresetCriteria = matCriteria;
                }
                else
                    PresetCriteria = BTMatter.BuildIndexedMatterExcludeTypeCriteria(matCriteria, Context, new[] { 18 });
            }
            else
            {
                // A preset filter is kept and only gets the matter restriction added to it.
                if (MatterIds != null && MatterIds.Any())
                    AddMatterCriteria(PresetCriteria as Criteria, IndexedDataEntity.Matter, StandardAttributes.Id);
            }

            // Paging bounds. For example, a count of 25000 gives offsets 0, 10000 and 20000, so
            // three fetches are made.
            int offset = 0;
            int limit =10000;
            // The count uses the same report type, end date and filter as the fetch, so the loop
            // covers exactly the rows the fetch can return.
            long count = BTAccountAging.GetAccountAgingReportCount(true, AccountAgingReportType.Report, Dates.End, Context,  additionalCritria:PresetCriteria);

            while (offset < count)
            {
                var tempItems = BTAccountAging.GetAccountAgingReport(true, AccountAgingReportType.Report, Dates.End, Context, additionalCriteria: PresetCriteria, limit: (uint)limit, offset: (uint)offset);
                var mc = new MatterCollection(Context);
                var matterIds = tempItems.Select(x => x.MatterId).Distinct().ToArray();
                // An empty page skips the matter load and leaves the collection empty, so every
                // row of that page is dropped below.
                if (matterIds.Length != 0)
                {
                    mc.Load(new Criterion(MatterEntity.Id, StandardAttributes.Id, matterIds, Criterion.Operators.In));
                }
                // The loads run in order: intervenors come from the loaded matters, their
                // classifications and actors are attached to them, and then they are attached to
                // the matters. This has to finish before RpAPMatterAgingItem is built from a
                // matter.
                var ic = mc.LoadRelatedIntervenors();
                var classif = ic.LoadRelatedClassifications();
                ic.AssignClassifications(classif);
                var actors = ic.LoadRelatedActors();
                ic.AssignActors(actors);
                mc.AssignIntervenors(ic);

                var mcDict = mc.ToDictionary(x => x.Id);
                Matter mat = null;
                foreach (var item in tempItems)
                {
                    // Rows whose matter did not load are skipped without an error, so the report
                    // can hold fewer items than the count.
                    if (!mcDict.TryGetValue(item.MatterId, out mat))
                        continue;

                    var rpItem = new RpAPMatterAgingItem(mat);
                    rpItem.Aging_0 = item.Aging_0;
                    rpItem.Aging_1 = item.Aging_1;
                    rpItem.Aging_2 = item.Aging_2;
                    rpItem.Aging_3 = item.Aging_3;
                    rpItem.Aging_4 = item.Aging_4;
                    rpItem.Aging_5 = item.Aging_5;
                    rpItem.Aging_6 = item.Aging_6;
                    rpItem.Aging_7 = item.Aging_7;
                    rpItem.Aging_8 = item.Aging_8;
                    rpItem.Aging_9 = item.Aging_9;
                    rpItem.AgingTotal = item.AgingTotal;
                    rpItem.LastInvoice = item.LastInvoice;
                    rpItem.LastPay = item.LastPayment;
                    items.Add(rpItem);

                }

                // The offset grows by the page size, not by the rows returned, so the loop ends
                // once the offset reaches the count.
                offset += limit;
            }

            data.AgingItems = items;
            data.Intervals = intervals;

            return data;
        }

        /// <summary>
        /// Count records for report's data. Should be overriden in base data report.
        /// </summary>
        /// <returns></returns>
        public override long GetCount()
        {
            // Always returns zero. FetchData computes its own count for paging.
            var count = 0L;
            return count;
        }
        /// <summary>
        /// Gets report data set name.
        /// </summary>
        public override string DataName { get { return "Transactions"; } }

        /// <summary>
        /// Casts the view type id to AccountAgingReportType and maps four of its values to fixed
        /// view ids. For example, Payer gives 10, while Report and any unlisted value give 0.
        /// </summary>
        public override int GetReportViewSystemId(int viewTypeId)
        {
            AccountAgingReportType agingType = (AccountAgingReportType)viewTypeId;
            int viewSystemId = 0;
            switch (agingType)
            {
                case AccountAgingReportType.Client:
                    viewSystemId = 7;
                    break;
                case AccountAgingReportType.ERD:
                    viewSystemId = 12;
                    break;
                case AccountAgingReportType.ERC:
                    viewSystemId = 11;
                    break;
                case AccountAgingReportType.Payer:
                    viewSystemId = 10;
                    break;
                default:
                    break;
            }

            return viewSystemId;
        }
    }

    /// <summary>
    /// Accounting balance for supplier sub-ledger transactions, built from the GL postings that
    /// reference them.
    /// </summary>
    public class APAcountingReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The default constructor turns deposit processing on.
        /// </summary>
        public APAcountingReport(Context context) : base(context)
        {
            Title = JCReportingStrings.APAccountingTitle;
            SubTitle = "";
            ProcessDeposits = true;
        }

        /// <summary>
        /// When explicit transaction ids are given, deposit processing is turned off after the
        /// default constructor has set it on.
        /// </summary>
        public APAcountingReport(Context context, IEnumerable<int> ids) : this(context)
        {
            ObjectIds = ids;
            ProcessDeposits = false;
        }

        public override int GetReportSystemId()
        {
            return 254;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // A date range is needed because both the sub-ledger and the GL transactions are
            // filtered by transaction date.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        /// <summary>
        /// Ids, matter ids and dates are copied into the parameters only when present, so absent
        /// values leave the base parameters unchanged.
        /// </summary>
        public override ReportParams GetReportParams(Context context)
        {
            var reportParams = base.GetReportParams(context);
            if (ObjectIds != null && ObjectIds.Any())
            {
                reportParams.Ids = ObjectIds.ToArray();
            }
            if (MatterIds != null && MatterIds.Any())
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

        /// <summary>
        /// Empty or null id lists in the incoming parameters leave the current ObjectIds and
        /// MatterIds as they are.
        /// </summary>
        public override void SetReportParams(ReportParams reportParams)
        {
            base.SetReportParams(reportParams);
            if (reportParams.Ids != null && reportParams.Ids.Any())
            {
                ObjectIds = reportParams.Ids;
            }
            if (reportParams.MatterIds != null && reportParams.MatterIds.Any())
            {
                MatterIds = reportParams.MatterIds;
            }
        }

        private IEnumerable<int> m_ObjectIds;
        public IEnumerable<int> ObjectIds
        {
            get { return m_ObjectIds; }
            set
            {
                // The comparison is by reference, so a different sequence with the same contents
                // still replaces the stored one.
                if (m_ObjectIds == value)
                    return;
                m_ObjectIds = value;
            }
        }

        public bool ProcessDeposits { get; set; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();
            var data = new RpAPAcounting();
            data.OptIncludeDeposit = ProcessDeposits;
            var balDict = new Dictionary<int, RpGLAccount>();
            SubLedgerTransactionCollection subCol = new SubLedgerTransactionCollection(Context);

            Criteria aCrit = new Criteria();
            // A set Criteria overrides ObjectIds. For empty criteria, GetObjectIdsFromCriteria
            // returns null, which leads to the type, date and matter filter below.
            if (Criteria != null)
            {
                ObjectIds = GetObjectIdsFromCriteria();
            }
            if (ObjectIds == null)
            {
                // Without ids, the selection uses supplier transaction types, the report's date
                // range and its matter filter.
                aCrit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TypeId, BTSubLedgerTransaction.SupplierTransactionTypes, Criterion.Operators.In));
                AddDateRangeCriteria(aCrit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
                AddMatterCriteria(aCrit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            }
            else
            {
                // With ids, no date or matter filter applies at this level, but the GL
                // transactions below are still limited to the date range.
                aCrit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, ObjectIds.ToArray(), Criterion.Operators.In));
            }
            subCol.Load(aCrit);
            // Each early return gives an empty result without the surplus line.
            if (!subCol.Any())
                return data;
            var APTransId = subCol.Select(x => x.Id).ToList();
            GLTransactionCollection glCol = new GLTransactionCollection(Context);
            aCrit = new Criteria();
            // GL transactions may reference the sub-ledger transaction under either class id, so
            // both are matched.
            var transTypes = new[] { ClassIds.Get(typeof(SubLedgerTransaction)), ClassIds.Get(typeof(SupplierTransaction)) };
            aCrit.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectClassId, transTypes, Criterion.Operators.In));
            aCrit.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectId, APTransId.ToArray(), Criterion.Operators.In));
            AddDateRangeCriteria(aCrit, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate);
            // Only the Id attribute is queried, because these transactions are used only to pick
            // their postings.
            glCol.Query(new Enum[] { StandardAttributes.Id }, aCrit);
            if (!glCol.Any())
                return data;

            var glPostings = new GLPostingCollection(Context);
            aCrit = new Criteria();
            aCrit.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.TransactionId, glCol.Select(x => x.Id).ToArray(), Criterion.Operators.In));
            glPostings.Load(aCrit);
            if (!glPostings.Any())
                return data;

            //look for supplier transactions that are not within the date range
            if (ProcessDeposits)
            {
                // Loads the GL transactions whose ids are the sub-ledger transactions' deposit
                // ids, within the date range.
                var depositTransCol = new GLTransactionCollection(Context);
                aCrit = new Criteria();
                aCrit.Add(new Criterion(LedgerEntity.GLTransaction, StandardAttributes.Id, subCol.Select(x => x.DepositId).ToArray(), Criterion.Operators.In));
                AddDateRangeCriteria(aCrit, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate);
                depositTransCol.Load(aCrit);
                if (depositTransCol.Any())
                {
                    // Groups the sub-ledger transactions by deposit id, so each deposit
                    // transaction can sum its own transactions.
                    var subLookUp = subCol.Where(x => APTransId.Contains(x.Id)).ToLookup(x => x.DepositId);
                    //add entries for deposit transaction to balance
                    var bankAcc = BTGL.GetSystemAccount(Context, 102);
                    var costAcc = BTGL.GetSystemAccount(Context, 200);
                    // Only deposits with at least two postings are used, because the first two
                    // postings by id are read below.
                    foreach (var depTrans in depositTransCol.Where(x => x.Postings.Count() >= 2))
                    {
                        // For example, transactions with a total of -100 and a payment of 0, and
                        // with a total of 0 and a payment of 50, give 100 + 0 + 0 + 50 = 150. That
                        // 150 is debited to the first posting's account and credited to the
                        // balancing account.
                        var subTotal = subLookUp[depTrans.Id].Sum(x => Math.Abs(x.TotalTransAmount) + Math.Abs(x.TotalPayAmount));
                        //debit matter to balance
                        var cMatPos = new GLPosting(Context);
                        cMatPos.AccountRef = depTrans.Postings.OrderBy(x => x.Id).First().AccountRef;
                        cMatPos.Debit = Math.Abs(subTotal);
                        glPostings.Add(cMatPos);
                        //credit gl bank/cost to balance
                        var cBalPos = new GLPosting(Context);
                        // The credit goes to bankAcc when the deposit's second posting by id uses
                        // that account, and otherwise to costAcc.
                        cBalPos.AccountRef = bankAcc.Id == depTrans.Postings.OrderBy(x => x.Id).Skip(1).First().AccountId ? bankAcc : costAcc;
                        cBalPos.Credit = Math.Abs(subTotal);
                        glPostings.Add(cBalPos);
                    }
                }
            }

            // get totals first
            var grpTotals = glPostings.GroupBy(x => x.AccountId);
            // Nets each account as debits minus credits. For example, debits of 200 and a credit
            // of 50 give 150. The row takes its account from the group's first posting.
            foreach (var item in grpTotals)
            {
                decimal amount = 0;
                foreach (var glPost in item)
                {
                    amount += glPost.Debit - glPost.Credit;
                }
                var debitPost = item.First();
                var accBal = new RpGLAccount(debitPost.AccountRef, amount);
                balDict[debitPost.AccountId] = accBal;
            }

            // add any missing gl account for all expense category
            var expGl = new[] { 109, 106, 107, 105, 108, 500, 501, 104, 100, 102, 101, 407, 103, 406, 403, 402, 401, 404, 405 };
            // System accounts in this list that have no postings get a zero row. Accounts that
            // cannot be found are skipped.
            foreach (var acc in expGl)
            {
                var glAcc = BTGL.GetSystemAccount(Context, acc);
                if (glAcc == null || balDict.ContainsKey(glAcc.Id))
                    continue;
                var accBal = new RpGLAccount(glAcc, 0);
                balDict[glAcc.Id] = accBal;
            }

            // Rows are placed in their category lists in account-number order. Rows with an
            // unlisted category are left out.
            foreach (var item in balDict.Values.OrderBy(x => x.Number))
            {
                switch ((GLAccountCategory)item.CategoryId)
                {
                    case GLAccountCategory.Asset:
                        data.Asset.Add(item);
                        break;
                    case GLAccountCategory.Liability:
                        data.Liability.Add(item);
                        break;
                    case GLAccountCategory.Equity:
                        data.Equity.Add(item);
                        break;
                    case GLAccountCategory.Revenue:
                        data.Revenue.Add(item);
                        break;
                    case GLAccountCategory.Expense:
                        data.Expense.Add(item);
                        break;
                    default:
                        break;
                }
            }

            // Surplus is normalized revenue minus normalized expense. For example, revenue of 1000
            // and expense of 1200 give -200, which is shown as a debit of 200, while a positive
            // surplus is shown as a credit.
            var surplus = data.Revenue.Sum(x => x.Normalized) - data.Expense.Sum(x => x.Normalized);
            var surplusAcc = new RpGLAccount(null, 0);
            // The surplus row has no account behind it, so it gets int.MaxValue as its id and an
            // empty number.
            surplusAcc.Id = int.MaxValue;
            surplusAcc.Number = "";
            surplusAcc.Name = "Surplus";
            surplusAcc.CategoryId = (int)GLAccountCategory.Equity;
            surplusAcc.Category = GLAccountCategory.Equity.GetEnumDescription();
            if (surplus.AmountIsNegative())
                surplusAcc.Debit = Math.Abs(surplus);
            else
                surplusAcc.Credit = Math.Abs(surplus);
            // The surplus row's normal balance side follows the equity category's balance kind.
            surplusAcc.NormalBalanceIsDebit = BTGL.GetCategoryBalanceKind(GLAccountCategory.Equity) == GLBalanceKind.Debit;
            data.Equity.Add(surplusAcc);
            return data;
        }

        /// <summary>
        /// Turns the report's Criteria into sub-ledger transaction ids through the indexed
        /// collection. It returns null when no criteria are set.
        /// </summary>
        private IEnumerable<int> GetObjectIdsFromCriteria()
        {
            if (Criteria == null || Criteria.Count == 0)
            {
                return null;
            }
            var col = new IndexedSubLedgerTransactionCollection(Context);
            return col.GetIds(StandardAttributes.Id, Criteria, true);
        }

        /// <summary>
        /// Always returns zero.
        /// </summary>
        public override long GetCount()
        {
            var count = 0L;
            return count;
        }

        public override string DataName { get { return "Balance"; } }
    }
}
