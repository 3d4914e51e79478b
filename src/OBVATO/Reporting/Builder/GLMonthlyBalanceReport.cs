/*
 * Builds a table of month-end balances covering 36 months, three years of twelve periods, for
 * every G/L account that is not in the trust category. The anchor date is the end of the current
 * fiscal year when the ledger module provides one, and otherwise the last day of the current
 * month. The period grid is filled backwards from that anchor. Accounts that are neither assets
 * nor liabilities get one row of firm-wide balances. Asset and liability accounts get one row per
 * office, with each balance limited to that office.
 */
using System;
using System.Linq;
using OBVATO.Utilities.Logging;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using System.Threading;
using OBVATO.Core.Filter;


namespace OBVATO.Reporting.Builder
{
    public class GLMonthlyBalanceReport : BaseReport, IReportBuilder
    {
        public GLMonthlyBalanceReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.GLMonthlyBalance;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpGLMonthlyBalance rp = new RpGLMonthlyBalance();

            // This is the fallback anchor, used when there is no ledger module, no fiscal year, or
            // a fiscal year end in year 1900 or earlier.
            DateTime date = DateTime.Today.LastDayOfMonth();

            LedgerModule module = LedgerModule.GetLedgerModule(Context);
            if (module != null)
            {
                OBVATO.Utilities.Helpers.DateRange range = module.GetCurrentFiscalYear();
                if (range != null && range.End.HasValue && range.End.Value.Year > 1900) date = range.End.Value;
            }

            DateTime endPeriod = date;
            for (int year = 0; year < 3; year++)
            {
                // Filling order: EndOfMonth[0,11] is the anchor, [0,10] is the month before, and
                // so on down to [2,0], which is 35 months earlier. Each step adds a day, goes back
                // a month and removes a day. For an end of 31 March, that gives 1 April, then 1
                // March, then the last day of February, so month lengths and leap years come out
                // right.
                for (int period = 11; period >= 0; period--)
                {
                    rp.Periods.EndOfMonth[year, period] = endPeriod;

                    // Set End of next period = end of the previous month
                    endPeriod = endPeriod.AddDays(1).AddMonths(-1).AddDays(-1);

                }

            }


            // Initialize Info Bureau
            InfoBureauCollection colOffices = new InfoBureauCollection(Context);
            // Offices are loaded once and reused for every asset and liability account below.
            colOffices.Load();


            // Load common G/L Accounts here

            GLAccountCollection colGLAccounts = new GLAccountCollection(Context);

            // Trust accounts are excluded when the accounts are loaded, so neither loop below ever
            // sees them.
            ICriteria critGLAccounts = new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.NotEqual);
            colGLAccounts.Load(critGLAccounts);

            foreach (GLAccount account in colGLAccounts.Where(x => (!(x.Category == GLAccountCategory.Asset || x.Category == GLAccountCategory.Liability))).OrderBy(x => x.Number))
            {
                RPGLMonthlyValue newInfo = new RPGLMonthlyValue(account);
                rp.Values.Add(newInfo);

                for (int year = 0; year < 3; year++)
                {
                    for (int period = 11; period >= 0; period--)
                    {
                        // The range has an open start, so each value is the cumulative balance up
                        // to that month end, not the movement within the month.
                        newInfo.MonthlyValue[year, period] = account.GetBalance(new OBVATO.Utilities.Helpers.DateRange(null, rp.Periods.EndOfMonth[year, period])); ;
                    }


                }
            }

            foreach (GLAccount account in colGLAccounts.Where(x => ((x.Category == GLAccountCategory.Asset || x.Category == GLAccountCategory.Liability))).OrderBy(x => x.Number))
            {

                // If no office is loaded, asset and liability accounts produce no rows at all.
                foreach (InfoBureau office in colOffices)
                {
                    RPGLMonthlyValue newInfo = new RPGLMonthlyValue(account);
                    // The row records the office's Identifiant, while the balance below is
                    // filtered by the office's Id.
                    newInfo.Office = office.Identifiant;
                    rp.Values.Add(newInfo);

                    for (int year = 0; year < 3; year++)
                    {
                        for (int period = 11; period >= 0; period--)
                        {
                            newInfo.MonthlyValue[year, period] = account.GetBalance(new OBVATO.Utilities.Helpers.DateRange(null, rp.Periods.EndOfMonth[year, period]), infoBureauId:office.Id);
                        }


                    }
                }
            }



            return rp;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Data"; } }

    }
}
