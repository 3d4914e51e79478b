/*
 * Builds the balance sheet at one end date. FetchData loads every general ledger account, walks
 * them by number and puts asset, liability and equity accounts, with their balance up to the end
 * date, into the matching section of an RpBalanceSheet. Revenue and expense accounts produce no
 * row of their own; their balances for the fiscal year are summed into one synthetic equity line
 * for net earnings. Each section then gets its sort keys. The end date is the only parameter added
 * to the base ones.
 */
namespace OBVATO.Reporting.Builder
{
	using OBVATO;
	using OBVATO.Core.Business.Ledger;
	using OBVATO.Core.Conflict;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.DocGenerator.BusinessTools;
	using OBVATO.Core.DocGenerator.BusinessTools.TextSegments;
	using OBVATO.Core.DocGenerator.Exporters;
	using OBVATO.Core.BusinessTools.Ledger;
	using OBVATO.Core.Filter;
	using OBVATO.Core.Types;
	using OBVATO.Core;
	using OBVATO.MesuroMaitre.DataContracts;
	using OBVATO.Utilities;
	using OBVATO.Utilities.Helpers;
	using OBVATO.Utilities.Extensions;
	using System;
	using System.Linq;


	#region BalanceSheetReport

	public class BalanceSheetReport : BaseReport, IReportBuilder
	{

		#region Constructors
		public BalanceSheetReport(Context context) : this(context, null)
		{
		}

		public BalanceSheetReport(Context context, DateRange range) : base(context)
		{
			Dates = range;

			Title = "Bilan";
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return 201;
		}

		#endregion
		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams()
			| ReportBuilderParams.DateEnd;
		}
		/// <summary>
		/// The accounts of assets, liabilities and equity with their balance at the end date (today
		/// when none), and in equity the earnings of the fiscal year up to that date (revenues less
		/// expenses), named after the system account of net earnings.
		/// </summary>
		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
			// With no end date the sheet is drawn as of today, and a subtitle the caller has not
			// set shows that date.
			DateTime end = Dates.End ?? DateTime.Today;
			if (string.IsNullOrEmpty(SubTitle))
				SubTitle = string.Format(OBVATO.Reporting.Resources.JCReportingStrings.TxtPeriodTo, end.ToShortDateString());

			var data = new RpBalanceSheet();
			var accounts = new GLAccountCollection(Context);
			accounts.Load();
			DateTime? yearStart = BTGL.GetFiscalYearStart(Context, end);
			// A MinValue fiscal year start becomes null, so the earnings range below has an open
			// start, like the balance ranges of the other categories.
			if (yearStart == DateTime.MinValue) yearStart = null;

			decimal earnings = 0;
			foreach (GLAccount account in accounts.OrderBy(x => x.Number))
			{
				switch (account.Category)
				{
					case GLAccountCategory.Asset:
						// Every balance here is requested as GLBalanceKind.Debit, so all
						// categories come back on the same debit-side sign.
						data.Asset.Add(new RpGLAccountGrouped(account, account.GetBalance(new DateRange(null, end), GLBalanceKind.Debit)));
						break;
					case GLAccountCategory.Liability:
						data.Liability.Add(new RpGLAccountGrouped(account, account.GetBalance(new DateRange(null, end), GLBalanceKind.Debit)));
						break;
					case GLAccountCategory.Equity:
						data.Equity.Add(new RpGLAccountGrouped(account, account.GetBalance(new DateRange(null, end), GLBalanceKind.Debit)));
						break;
					case GLAccountCategory.Revenue:
					case GLAccountCategory.Expense:
						// Revenues and expenses net against each other on that shared sign. For
						// example, expense balances of 3000 and revenue balances of -5000 give
						// earnings of -2000.
						earnings += account.GetBalance(new DateRange(yearStart, end), GLBalanceKind.Debit);
						break;
				}
			}

			GLAccount netEarnings = BTGL.GetSystemAccount(Context, OBVATO.Classes.LedgerSystemAccountIds.NetEarnings, null);
			// The earnings line has no account behind it. Without the net earnings system account,
			// its number is empty and its name falls back to the default resource string.
			var earningsLine = new RpGLAccountGrouped(null, 0)
			{
				Number = netEarnings != null ? netEarnings.Number : string.Empty,
				Name = netEarnings != null ? netEarnings.Name.ToString() : OBVATO.Reporting.Resources.JCReportingStrings.NetIncomeDefName,
				CategoryId = (int)GLAccountCategory.Equity,
				Category = GLAccountCategory.Equity.GetEnumDescription(),
				NormalBalanceIsDebit = BTGL.GetCategoryBalanceKind(GLAccountCategory.Equity) == GLBalanceKind.Debit,
			};
			// An amount that AmountIsPositive(true) accepts goes to Debit. Otherwise the amount is
			// negated, so the -2000 above shows as a Credit of 2000.
			if (earnings.AmountIsPositive(true))
				earningsLine.Debit = earnings;
			else
				earningsLine.Credit = -earnings;
			data.Equity.Add(earningsLine);

			// Sort keys are assigned only after the earnings line is added to Equity, so that line
			// is keyed along with the real equity accounts.
			RpGLAccountGrouped.AssignSortKey(data.Asset);
			RpGLAccountGrouped.AssignSortKey(data.Liability);
			RpGLAccountGrouped.AssignSortKey(data.Equity);
			return data;
		}

		public override long GetCount()
		{
			return 0;
		}

		public override string DataName
		{
			get { return "Balance"; }
		}

	}
	#endregion
}
