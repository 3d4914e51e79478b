/*
 * Produces an income statement for one date range, and a comparative version that covers two
 * ranges. EarningStatementReport loads every expense and revenue ledger account in account-number
 * order. It takes each account's balance over Dates, summed over the selected bureaux when any are
 * set. EarningStatementComparativeReport first fills in its current and previous ranges, then runs
 * one EarningStatementReport per range and merges the two results by account Id, so each row
 * carries both periods. Both builders then order the rows with AssignSortKey and take the net
 * income label from the ledger's net earnings system account.
 */
namespace OBVATO.Reporting.Builder
{
	using System;
	using System.Linq;

	using OBVATO.Core.BusinessTools.Ledger;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.DocGenerator.BusinessTools;
	using OBVATO.Core.Filter;
	using OBVATO.Core.Types;
	using OBVATO.Utilities.Enums;
	using OBVATO.Utilities.Extensions;
	using OBVATO.Utilities.Helpers;
	using OBVATO.Reporting.Resources;

	/// <summary>
	/// État des résultat ave comparaison
	/// </summary>
	public class EarningStatementComparativeReport : BaseReport, IReportBuilder
	{
		#region --- Data member ---
		/// <summary>
		/// Previous-period range. When FetchData finds it missing, or finds its start or end open,
		/// it rebuilds the range from Dates.
		/// </summary>
		private DateRange m_PrevDates;
		#endregion
		#region --- Constructors ---
		public EarningStatementComparativeReport(Context context) : this(context,null,null) { }

		public EarningStatementComparativeReport(Context context, DateRange range, DateRange prevRange, int[] bureauIds=null) : base(context) {
			Dates = range;
            PrevDates = prevRange;
			Title = "État des résultats (comparatif)";
			SubTitle = "";
			InfoBureauIds = bureauIds;
		}
		#endregion
		#region --- IReportBuilder Members ---
		public override int GetReportSystemId() {
			return 238;
		}

		public override ReportBuilderParams GetAvailableParams() {
			return base.GetAvailableParams() | ReportBuilderParams.DateRange | ReportBuilderParams.DateRangeComparative;
		}

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = default)		
        {
			// An open end first falls back to the current fiscal year. If that still has no end,
			// the calendar year of today is used. An open start alone becomes the day after the
			// end, one year earlier: an end on the last day of March gives a start on the first of
			// April of the year before.
			if (!Dates.End.HasValue) {
				Dates = BTGL.CurrentFiscalYear(Context);
			}

			if (!Dates.End.HasValue) {
				Dates.Start = new DateTime(DateTime.Today.Year, 1, 1);
				Dates.End = new DateTime(DateTime.Today.Year, 12, 31);
			}
			else if (!Dates.Start.HasValue) {
				Dates.Start = Dates.End.Value.AddDays(1).AddYears(-1);
			}

            // An incomplete previous range is always replaced as a whole, never patched. Each
            // bound moves forward a day, back a year, then back a day, which keeps month ends
            // aligned. An end on February 28 of the year after a leap year maps to February 29,
            // where a plain AddYears(-1) would give February 28.
            if (PrevDates == null || !PrevDates.End.HasValue || !PrevDates.Start.HasValue) { 
                PrevDates = new DateRange();
                PrevDates.Start = Dates.Start.Value.AddDays(1).AddYears(-1).AddDays(-1);
                PrevDates.End = Dates.End.Value.AddDays(1).AddYears(-1).AddDays(-1);
            }

			// Cleared so that the comparative subtitle holds only the bureau list, while the
			// single-period builder also shows its dates.
			SubTitle = "";

			var rpEarningStatement = new RpEarningStatementComparative();
            rpEarningStatement.StartDate = Dates.Start;
            rpEarningStatement.EndDate = Dates.End;
            rpEarningStatement.StartComparativeDate = PrevDates.Start;
            rpEarningStatement.EndComparativeDate = PrevDates.End;

			// Current-period rows are wrapped first with the flag true. The bureau list is read
			// from this builder, because both runs receive the same InfoBureauIds.
			var reportBuilder = new EarningStatementReport(Context, Dates, InfoBureauIds);
			var earningStatement = reportBuilder.FetchData() as RpEarningStatement;
			foreach (var item in earningStatement.Expense) {
				rpEarningStatement.Expense.Add(new RpGLAccountGroupedComparative(item, true));
			}
			foreach (var item in earningStatement.Revenue) {
				rpEarningStatement.Revenue.Add(new RpGLAccountGroupedComparative(item, true));
			}

			var bureauRestrictions = reportBuilder.GetBureauSubTitle();
			if (!string.IsNullOrEmpty(bureauRestrictions)) {
				SubTitle = (bureauRestrictions + System.Environment.NewLine + SubTitle).Trim();
			}

			var reportBuilder1 = new EarningStatementReport(Context, PrevDates, InfoBureauIds);
			var prevEarningStatement = reportBuilder1.FetchData() as RpEarningStatement;

			// Each prior-period row is matched to a current row by account Id. A match receives
			// the prior debit and credit. An account that has only a prior-period row is appended
			// with the flag false, so accounts from either period show up in the lists.
			foreach (var prevItem in prevEarningStatement.Expense) {
				var curItem = rpEarningStatement.Expense.FirstOrDefault(x => x.Id == prevItem.Id);
				if (curItem != null) {
					curItem.PrevCredit = prevItem.Credit;
					curItem.PrevDebit = prevItem.Debit;
				} else {
					rpEarningStatement.Expense.Add(new RpGLAccountGroupedComparative(prevItem, false));
				}
			}

			foreach (var prevItem in prevEarningStatement.Revenue) {
				var curItem = rpEarningStatement.Revenue.FirstOrDefault(x => x.Id == prevItem.Id);
				if (curItem != null) {
					curItem.PrevCredit = prevItem.Credit;
					curItem.PrevDebit = prevItem.Debit;
				} else {
					rpEarningStatement.Revenue.Add(new RpGLAccountGroupedComparative(prevItem, false));
				}
			}

			// Sort keys are assigned only after the merge, so that rows appended from the previous
			// period are included.
			RpGLAccountGrouped.AssignSortKey(rpEarningStatement.Expense);
			RpGLAccountGrouped.AssignSortKey(rpEarningStatement.Revenue);

			// Falls back to the default name from the resources when no net earnings system
			// account is found.
			GLAccount netIncomeAccount = BTGL.GetSystemAccount(Context, OBVATO.Classes.LedgerSystemAccountIds.NetEarnings);
			if (netIncomeAccount != null) rpEarningStatement.NetIncomeName = netIncomeAccount.Name.ToString();
			else rpEarningStatement.NetIncomeName = JCReportingStrings.NetIncomeDefName;
			return rpEarningStatement;
		}

		/// <summary>
		/// Replaces PrevDates with a new range. A null start or end here makes FetchData discard
		/// the range and derive the prior period from Dates.
		/// </summary>
		public override void SetComparativeDates(DateTime? start, DateTime? end) {
			PrevDates = new DateRange();
			PrevDates.End = end;
			PrevDates.Start = start;
		} 

		public override long GetCount() {
			return 0;
		}

		public override string DataName {
			get { return "Earnings"; }
		}
		#endregion

		public DateRange PrevDates {
			get { return m_PrevDates; }
			set {
				if (m_PrevDates == value) return;
				m_PrevDates = value;
			}
		}
	}



	/// <summary>
	/// Summary description for EarningStatementReportBuilder.
	/// </summary>
	public class EarningStatementReport : BaseReport, IReportBuilder
	{
		#region --- Constructors ---
		public EarningStatementReport(Context context) : this(context,null) { }

		public EarningStatementReport(Context context, DateRange range, int[] bureauIds=null) : base(context) {
			Dates = range;
			Title = "État des résultats";
			SubTitle = "";
			InfoBureauIds = bureauIds;
		}
		#endregion
		#region --- IReportBuilder Members ---
		public override int GetReportSystemId() {
			return 202;
		}

		public override ReportBuilderParams GetAvailableParams() {
			return base.GetAvailableParams() | ReportBuilderParams.DateRange;
		}

		/// <summary>
		/// Missing bounds are filled in place on Dates. The end becomes today, and the start
		/// becomes the fiscal year start for that end. A returned DateTime.MinValue is turned back
		/// into no start.
		/// </summary>
		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = default) {
			if (!Dates.End.HasValue) {
				Dates.End = DateTime.Today;
			}
			if (!Dates.Start.HasValue) {
				Dates.Start = BTGL.GetFiscalYearStart(Context, Dates.End ?? DateTime.Today);
				if (Dates.Start == DateTime.MinValue) Dates.Start = null;
			}

			// SubTitle is the date text. When bureaux are selected, the bureau list goes on the
			// line above it, and Trim drops the line break if the date text is empty.
			SubTitle = GetDatesString();

			var bureauRestrictions = GetBureauSubTitle();
			if (!string.IsNullOrEmpty(bureauRestrictions)) {
				SubTitle = (bureauRestrictions + System.Environment.NewLine + SubTitle).Trim();
			}
			var rpEarningStatement = new RpEarningStatement();

			// Only expense and revenue accounts are loaded, and each one is added to the list that
			// matches its category.
			var accounts = new GLAccountCollection(Context);
			accounts.Load(
				new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, new[] { GLAccountCategory.Expense, GLAccountCategory.Revenue })
				);


			foreach (var account in accounts.OrderBy(x => x.Number)) {
				var groupedAccount = new RpGLAccountGrouped(account, GetBalance(account));
				if (account.Category == GLAccountCategory.Expense) rpEarningStatement.Expense.Add(groupedAccount);
				if (account.Category == GLAccountCategory.Revenue) rpEarningStatement.Revenue.Add(groupedAccount);
			}

			RpGLAccountGrouped.AssignSortKey(rpEarningStatement.Expense);
			RpGLAccountGrouped.AssignSortKey(rpEarningStatement.Revenue);

			GLAccount netIncomeAccount = BTGL.GetSystemAccount(Context, OBVATO.Classes.LedgerSystemAccountIds.NetEarnings);
			if (netIncomeAccount != null) rpEarningStatement.NetIncomeName = netIncomeAccount.Name.ToString();
			else rpEarningStatement.NetIncomeName = JCReportingStrings.NetIncomeDefName;
			return rpEarningStatement;
		}

		public override long GetCount() {
			return 0;
		}

		public override string DataName {
			get { return "Earnings"; }
		}
		#endregion

		/// <summary>
		/// With no bureau ids, this returns the account's overall balance for Dates. Otherwise it
		/// takes one balance per bureau id and sums them: ids 3 and 5 give balance(3) + balance(5),
		/// and a repeated id is counted twice.
		/// </summary>
		public decimal GetBalance(GLAccount account) {
			decimal result = 0;

			if (InfoBureauIds == null || InfoBureauIds.Length == 0) {
				result = account.GetBalance(Dates, GLBalanceKind.Default);
			} else {
				result = InfoBureauIds.Sum(x => account.GetBalance(Dates, GLBalanceKind.Default, x, null));
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string when no bureaux are selected. Otherwise it returns the
		/// Identifiant of each loaded bureau, in the same order as InfoBureauIds, joined with a
		/// comma and a space.
		/// </summary>
		public string GetBureauSubTitle() {
			if (InfoBureauIds == null || InfoBureauIds.Length == 0) return "";

			var infoBureaux = new InfoBureauCollection(Context);
			infoBureaux.Load(new Criterion(BusinessEntity.InfoBureau, StandardAttributes.ID, InfoBureauIds.ToArray()));

			var infoBureauxStr = infoBureaux.OrderBy(x => Array.IndexOf(InfoBureauIds, x.Id)).Select(x => x.Identifiant);
			return string.Join(", ", infoBureauxStr);
		}
}
}
