/*
 * Builds a three-year monthly table of debit and credit activity for the ledger accounts.
 * FetchData first fills a 3 by 12 grid of month-end dates, counting back from the current fiscal
 * year end, or from the end of the current month when no usable fiscal year is found. Accounts
 * outside the expense and revenue categories get one row each, queried with office id 0. Expense
 * and revenue accounts get one row per loaded office. Each row holds 36 debit and 36 credit
 * values, one pair per month of the grid, so each row costs 72 balance queries.
 */
using System;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Enums;

using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.Exceptions;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
	/// <summary>
	/// Summary description for GLMonthlyVariationReport.
	/// </summary>
	public class GLMonthlyVariationReport : BaseReport, IReportBuilder
	{
		#region --- Constructors ---
		public GLMonthlyVariationReport(Context context) : base(context) { }
		#endregion

		#region --- IReportBuilder Members ---
		public override int GetReportSystemId() {
			return 244;
		}


		public override ReportBuilderParams GetAvailableParams() {
			return base.GetAvailableParams();
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = default) {
			var rpdata = new RpGLMonthlyVariation();

			DateTime lastMonthEnd = DateTime.Today.LastDayOfMonth();

			LedgerModule ledger = LedgerModule.GetLedgerModule(Context);
			if (ledger != null) {
				DateRange currentFiscalYear = ledger.GetCurrentFiscalYear();
				// Only a fiscal year end with a year after 1900 replaces the default month end.
				if (currentFiscalYear != null && currentFiscalYear.End.HasValue && currentFiscalYear.End.Value.Year > 1900) lastMonthEnd = currentFiscalYear.End.Value;
			}


			DateTime currentEndDate = lastMonthEnd;
			// Index [0, 11] holds the latest month end and [2, 0] the earliest. Each step adds a
			// day, goes back a month and subtracts a day to reach the previous month end, so the
			// last day of March becomes the last day of February in both leap and common years.
			for (int year = 0; year < 3; year++) {
				for (int month = 11; month >= 0; month--) {
					rpdata.Periods.EndOfMonth[year, month] = currentEndDate;
					currentEndDate = currentEndDate.AddDays(1).AddMonths(-1).AddDays(-1);
				}
			}

			var offices = new InfoBureauCollection(Context);
			offices.Load();

			var accounts = new GLAccountCollection(Context);
			accounts.Load();

			RPGLMonthlyVarValue rpAccount;

			foreach (GLAccount account in accounts.Where(x => x.Category != GLAccountCategory.Expense && x.Category != GLAccountCategory.Revenue).OrderBy(x => x.Number)) {
				rpAccount = new RPGLMonthlyVarValue(account);
				rpdata.Values.Add(rpAccount);
				for (int year = 0; year < 3; year++) {
					for (int month = 11; month >= 0; month--) {
						// Each cell covers the whole calendar month, from its first day to the
						// stored month end.
						var periodInterval = new DateRange(rpdata.Periods.EndOfMonth[year, month].FirstDayOfMonth(), rpdata.Periods.EndOfMonth[year, month]);
						// The debit cell uses the default balance, limited to postings with a
						// non-zero debit. The credit cell uses the credit balance, limited to
						// postings with a non-zero credit.
						rpAccount.DebitValue[year, month] = account.GetBalance(periodInterval, GLBalanceKind.Default, 0,
														new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Debit, 0, Criterion.Operators.NotEqual));

						rpAccount.CreditValue[year, month] = account.GetBalance(periodInterval, GLBalanceKind.Credit, 0,
														new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Credit, 0, Criterion.Operators.NotEqual));
					}
				}
			}

			// Expense and revenue rows are split by office and tagged with the office's
			// Identifiant, so such an account appears once per loaded office.
			foreach (GLAccount account in accounts.Where(x => x.Category == GLAccountCategory.Expense || x.Category == GLAccountCategory.Revenue).OrderBy(x => x.Number)) {
				foreach (InfoBureau office in offices) {
					rpAccount = new RPGLMonthlyVarValue(account);
					rpAccount.Office = office.Identifiant;
					rpdata.Values.Add(rpAccount);
					for (int year = 0; year < 3; year++) {
						for (int month = 11; month >= 0; month--) {
							var periodInterval = new DateRange(rpdata.Periods.EndOfMonth[year, month].FirstDayOfMonth(), rpdata.Periods.EndOfMonth[year, month]);
							rpAccount.DebitValue[year, month] = account.GetBalance(periodInterval, GLBalanceKind.Default, office.Id,
															new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Debit, 0, Criterion.Operators.NotEqual));

							rpAccount.CreditValue[year, month] = account.GetBalance(periodInterval, GLBalanceKind.Credit, office.Id,
															new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Credit, 0, Criterion.Operators.NotEqual));
						}
					}
				}
			}

			return rpdata;

		}

		public override long GetCount() {
			return 0;
		}

		public override string DataName {
			get { return "Data"; }
		}
		#endregion
	}
}
