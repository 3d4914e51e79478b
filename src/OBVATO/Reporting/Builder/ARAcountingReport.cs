/*
 * Builds a balance-style ledger report over client sub-ledger transactions, chosen by explicit
 * ids, by Criteria, or by the period and matters. The constructors fix whether deposits get
 * balancing postings. GetReportParams and SetReportParams carry ids, matters and dates between the
 * builder and ReportParams. FetchData chains four loads: transactions, their GL transactions in
 * the period, those transactions' postings, then the optional deposits. It returns the empty
 * RpARAcounting as soon as any load finds nothing, so the grouping and surplus steps only run on
 * non-empty postings.
 */
using System;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Builder
{
	public class ARAcountingReport : BaseReport, IReportBuilder
	{
		private IEnumerable<int> m_ObjectIds;

		public ARAcountingReport(Context context) : base(context)
		{
			this.Title = JCReportingStrings.ARAccountingTitle;
			this.SubTitle = "";
			this.ProcessDeposits = true;
		}

		/// <summary>
		/// This assignment runs after the chained constructor has set ProcessDeposits to true, so a
		/// report built from explicit ids never adds deposit postings unless the property is set
		/// again.
		/// </summary>
		public ARAcountingReport(Context context, IEnumerable<int> ids) : this(context)
		{
			this.ObjectIds = ids;
			this.ProcessDeposits = false;
		}

		public override int GetReportSystemId()
		{
			return 235;
		}

		public override ReportBuilderParams GetAvailableParams()
		{
			// Adds the matter choice to whatever parameters the base report offers.
			return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
		}

		public override ReportParams GetReportParams(Context context)
		{
			ReportParams result = base.GetReportParams(context);
			// Ids are only copied when there is at least one, so an empty ObjectIds leaves the
			// base result's Ids as they were.
			if (this.ObjectIds != null && this.ObjectIds.Any<int>())
			{
				result.Ids = this.ObjectIds.ToArray<int>();
			}
			if (this.MatterIds != null && this.MatterIds.Any<int>())
			{
				result.MatterIds = this.MatterIds;
			}
			// With no Dates the base result's start and end dates are kept.
			if (this.Dates != null)
			{
				result.StartDate = this.Dates.Start;
				result.EndDate = this.Dates.End;
			}
			return result;
		}

		public override void SetReportParams(ReportParams reportParams)
		{
			base.SetReportParams(reportParams);
			// Empty or null incoming lists leave the current ObjectIds and MatterIds untouched
			// rather than clearing them.
			if (reportParams.Ids != null && reportParams.Ids.Any<int>())
			{
				this.ObjectIds = reportParams.Ids;
			}
			if (reportParams.MatterIds != null && reportParams.MatterIds.Any<int>())
			{
				this.MatterIds = reportParams.MatterIds;
			}
		}
		private IEnumerable<int> GetObjectIdsFromCriteria()
		{
			// A null result means no id restriction, which makes FetchData fall back to the type,
			// period and matter criteria.
			if (this.Criteria == null || this.Criteria.Count == 0)
				return null;
			var collection = new IndexedSubLedgerTransactionCollection(this.Context, null);
			return collection.GetIds(StandardAttributes.Id, this.Criteria, true);
		}
		/// <summary>
		/// The ledger balance of the client transactions (of ObjectIds, or else those of the period
		/// and matters, or those the Criteria select): the postings of their ledger transactions in
		/// the period summed by account, the accounts of the system listed even without postings,
		/// by class and number, with the surplus (revenues less expenses) in equity. When deposits
		/// are processed, each deposit of the period that holds client payments is balanced between
		/// the account of its first posting and the bank (or, when its second posting is not on the
		/// bank, the receivable) account.
		/// </summary>
		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
			// The date string is only used when no subtitle was supplied.
			if (string.IsNullOrEmpty(this.SubTitle))
				this.SubTitle = GetDatesString();
			var data = new RpARAcounting();
			data.OptIncludeDeposit = this.ProcessDeposits;

			// Any non-null Criteria replaces ObjectIds, even ids given to the constructor. An
			// empty Criteria yields null and so switches to the period and matter path.
			if (this.Criteria != null)
				this.ObjectIds = GetObjectIdsFromCriteria();
			Criteria criteria = new Criteria();
			if (this.ObjectIds == null)
			{
				// The client transaction types, period and matters only restrict the unrestricted
				// path. The id path loads the given ids whatever their type or date.
				criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.In));
				AddDateRangeCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
				AddMatterCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
			}
			else
			{
				criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, this.ObjectIds.ToArray(), Criterion.Operators.In));
			}
			var transactions = new SubLedgerTransactionCollection(this.Context);
			transactions.Load(criteria);
			if (!transactions.Any())
				return data;

			var glTransactions = new GLTransactionCollection(this.Context);
			criteria = new Criteria();
			// GL transactions may point back either at a SubLedgerTransaction or a
			// ClientTransaction, so both class ids are accepted. The date range here limits the
			// balance to postings of the period. Only Id is queried because only the ids feed the
			// posting load.
			criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectClassId, new[] { ClassIds.Get(typeof(SubLedgerTransaction)), ClassIds.Get(typeof(ClientTransaction)) }, Criterion.Operators.In));
			criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectId, transactions.Select(x => x.Id).ToArray(), Criterion.Operators.In));
			AddDateRangeCriteria(criteria, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate);
			glTransactions.Query(new Enum[] { StandardAttributes.Id }, criteria);
			if (!glTransactions.Any())
				return data;

			var postings = new GLPostingCollection(this.Context);
			postings.Load(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.TransactionId, glTransactions.Select(x => x.Id).ToArray(), Criterion.Operators.In));
			if (!postings.Any())
				return data;

			if (this.ProcessDeposits)
			{
				var deposits = new GLTransactionCollection(this.Context);
				criteria = new Criteria();
				// Deposits are found through each transaction's DepositId and must themselves fall
				// in the period.
				criteria.Add(new Criterion(LedgerEntity.GLTransaction, StandardAttributes.Id, transactions.Select(x => x.DepositId).ToArray(), Criterion.Operators.In));
				AddDateRangeCriteria(criteria, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate);
				deposits.Load(criteria);
				var byDeposit = transactions.ToLookup(x => x.DepositId);
				GLAccount bank = BTGL.GetSystemAccount(this.Context, LedgerSystemAccountIds.Cash, null);
				GLAccount receivable = BTGL.GetSystemAccount(this.Context, LedgerSystemAccountIds.ClientReceivable, null);
				// Deposits with fewer than two postings are skipped, because the second posting is
				// read to choose the debit account.
				foreach (GLTransaction deposit in deposits.Where(x => x.Postings.Count() >= 2))
				{
					// Example: a deposit holding a transaction with TotalTransAmount -100 and
					// TotalPayAmount 0 and another with 0 and 50 gives a total of 100 + 50 = 150.
					decimal total = byDeposit[deposit.Id].Sum(x => Math.Abs(x.TotalTransAmount) + Math.Abs(x.TotalPayAmount));
					var ordered = deposit.Postings.OrderBy(x => x.Id).ToList();
					// The synthetic postings are added only to the in-memory collection, crediting
					// the account of the deposit's lowest-id posting with the total.
					var matterSide = new GLPosting(this.Context) { AccountRef = ordered[0].AccountRef, Credit = total };
					postings.Add(matterSide);
					// The debit goes to the cash account only when the second posting is on it;
					// otherwise, including when no cash account exists, it goes to the client
					// receivable account.
					var bankSide = new GLPosting(this.Context) { AccountRef = bank != null && bank.Id == ordered[1].AccountId ? bank : receivable, Debit = total };
					postings.Add(bankSide);
				}
			}

			var balances = new Dictionary<int, RpGLAccount>();
			// Postings without an account are dropped. Each account's balance is debits minus
			// credits, e.g. debits 300 and credits 120 give 180.
			foreach (var group in postings.Where(x => x.AccountRef != null).GroupBy(x => x.AccountId))
				balances[group.Key] = new RpGLAccount(group.First().AccountRef, group.Sum(x => x.Debit - x.Credit));
			// These system accounts appear with a zero balance when nothing was posted to them;
			// any that BTGL cannot find are left out.
			foreach (int systemId in new[] { LedgerSystemAccountIds.Cash, LedgerSystemAccountIds.ClientReceivable, LedgerSystemAccountIds.BadDeptProvision, LedgerSystemAccountIds.Fees, LedgerSystemAccountIds.Outlay, LedgerSystemAccountIds.ClientInterest, LedgerSystemAccountIds.BadDept })
			{
				GLAccount account = BTGL.GetSystemAccount(this.Context, systemId, null);
				if (account != null && !balances.ContainsKey(account.Id))
					balances[account.Id] = new RpGLAccount(account, 0);
			}

			// Accounts are listed in Number order within each category, and an account whose
			// category is none of the five cases is not listed.
			foreach (RpGLAccount account in balances.Values.OrderBy(x => x.Number))
			{
				switch ((GLAccountCategory)account.CategoryId)
				{
					case GLAccountCategory.Asset: data.Asset.Add(account); break;
					case GLAccountCategory.Liability: data.Liability.Add(account); break;
					case GLAccountCategory.Equity: data.Equity.Add(account); break;
					case GLAccountCategory.Revenue: data.Revenue.Add(account); break;
					case GLAccountCategory.Expense: data.Expense.Add(account); break;
				}
			}

			// Example: revenues of 1000 and expenses of 400 give a surplus of 600, put on the
			// credit side; revenues of 200 and expenses of 500 give -300, put on the debit side as
			// 300.
			decimal surplus = data.Revenue.Sum(x => x.Normalized) - data.Expense.Sum(x => x.Normalized);
			// The line has no GL account behind it; int.MaxValue keeps its Id apart from real
			// account ids.
			var surplusLine = new RpGLAccount(null, 0)
			{
				Id = int.MaxValue,
				Number = "",
				Name = "Surplus",
				CategoryId = (int)GLAccountCategory.Equity,
				Category = GLAccountCategory.Equity.GetEnumDescription(),
				NormalBalanceIsDebit = BTGL.GetCategoryBalanceKind(GLAccountCategory.Equity) == GLBalanceKind.Debit,
			};
			if (surplus.AmountIsNegative())
				surplusLine.Debit = Math.Abs(surplus);
			else
				surplusLine.Credit = Math.Abs(surplus);
			data.Equity.Add(surplusLine);
			return data;
		}

		public override long GetCount()
		{
			return 0L;
		}

		public override string DataName
		{
			get
			{
				return "Balance";
			}
		}
		public bool ProcessDeposits { get; set; }
		public IEnumerable<int> ObjectIds
		{
			get
			{
				return m_ObjectIds;
			}
			set
			{
				if (m_ObjectIds != value)
				{
					m_ObjectIds = value;
				}
			}
		}
	}
}
