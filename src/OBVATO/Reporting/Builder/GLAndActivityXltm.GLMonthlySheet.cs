/*
 * Builds one sheet of the GL and activity workbook, listing monthly general-ledger balances per
 * account. The data is loaded from a GL monthly balance report and mapped onto a column set, and
 * that column set then drives both the DataSet contents and the per-column cell formats passed to
 * SaveSheet. The column set has four descriptive text columns followed by three blocks of twelve
 * amount columns. Each amount column's header is the date of its matching period.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using OBVATO.SYRANOR;
using OBVATO.Core.Send2Net;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Excel;
using OBVATO.Core;
using OBVATO.Core.Conflict;
using Jmr.Core.DaoFramework;
using Dalvirel.Common.Reporting.Go;
using Dalvirel.Common.Writers.Excel;
using Dalvirel.JBusinessClient;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Services;
using OBVATO.Core.Services.Impl;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm:BaseXltmReport,IReportBuilder
    {
        /// <summary>
        /// Writes the sheet named sheetName into the workbook held by s, using tmpPath as the
        /// working location handed to SaveSheet. Returns nothing; all output goes through
        /// SaveSheet.
        /// </summary>
        protected void PopulateGLMonthlySheet(ExcelFileCreator s, String sheetName, String tmpPath)
        {
            // The report is created with UnrestrictedContext, and its FetchData call supplies both
            // the period dates for the headers and the rows for the sheet.
            GLMonthlyBalanceReport glMonthlyBalanceReport = new GLMonthlyBalanceReport(UnrestrictedContext);
            // The `as` cast yields null when FetchData returns some other type, so FetchData must
            // return an RpGLMonthlyBalance, since Periods and Values are read below without a
            // check.
            RpGLMonthlyBalance rptGLMonthlyData = glMonthlyBalanceReport.FetchData() as RpGLMonthlyBalance;

            // Columns appear in the sheet in the order AddColumn is called, and each delegate
            // pulls one cell value from a row. m_UseDataConversion is passed through to the column
            // set unchanged.
            var colsGLMonthlyReport = new ExcelDataColumns<RPGLMonthlyValue>(m_UseDataConversion);

            // The four identifying columns (account, office, description, group) use Normal
            // formatting, so they are not formatted as amounts.
            colsGLMonthlyReport.AddColumn("Compte", CellFormatting.Normal, delegate(RPGLMonthlyValue arg) { return arg.AccountNumber; });
            colsGLMonthlyReport.AddColumn(ColumnStrings.Col_Office, CellFormatting.Normal, delegate(RPGLMonthlyValue arg) { return arg.OfficeCode; });
            colsGLMonthlyReport.AddColumn(ColumnStrings.Col_Description, CellFormatting.Normal, delegate(RPGLMonthlyValue arg) { return arg.AccountDescription; });
            colsGLMonthlyReport.AddColumn("Group", CellFormatting.Normal, delegate(RPGLMonthlyValue arg) { return arg.AccountGroup; });

            // YCM01 to YCM12 form the first block of amount columns. Each header is the period
            // date rendered with ToShortDateString, which follows the current thread culture.
            // Reading .Value on a period with no date throws InvalidOperationException, so every
            // period must be set.
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM01.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM01; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM02.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM02; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM03.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM03; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM04.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM04; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM05.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM05; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM06.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM06; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM07.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM07; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM08.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM08; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM09.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM09; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM10.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM10; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM11.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM11; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YCM12.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YCM12; });

            // Second block of twelve amount columns, taken from the YP1 fields and headed by the
            // matching YP1 period dates.
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M01.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M01; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M02.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M02; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M03.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M03; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M04.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M04; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M05.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M05; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M06.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M06; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M07.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M07; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M08.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M08; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M09.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M09; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M10.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M10; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M11.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M11; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP1M12.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP1M12; });

            // Third block of twelve amount columns, taken from the YP2 fields and headed by the
            // matching YP2 period dates. In total the sheet has 40 columns: 4 text columns and 36
            // amount columns.
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M01.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M01; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M02.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M02; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M03.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M03; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M04.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M04; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M05.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M05; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M06.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M06; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M07.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M07; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M08.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M08; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M09.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M09; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M10.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M10; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M11.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M11; });
            colsGLMonthlyReport.AddColumn(rptGLMonthlyData.Periods.YP2M12.Value.ToShortDateString(), CellFormatting.Amount, delegate (RPGLMonthlyValue arg) { return arg.YP2M12; });

            // Only rows whose AccountNumber is exactly five characters long are kept. For example,
            // "40100" is written to the sheet, while "4010" and "401000" are dropped. A row with a
            // null AccountNumber would throw when Length is read. The filtered list is
            // materialised with ToList before CreateDataSet runs, and sheetName is passed to
            // CreateDataSet along with the rows.
            DataSet dsGLMonthlyReport = ExcelDataSet.CreateDataSet<RPGLMonthlyValue>(colsGLMonthlyReport, rptGLMonthlyData.Values.Where<RPGLMonthlyValue>(n => n.AccountNumber.Length==5 ).ToList<RPGLMonthlyValue>(), sheetName);
            // The formats array is built from the same column set in the same order, so format i
            // lines up with column i of the DataSet. Adding, removing or reordering an AddColumn
            // call above therefore keeps headers, values and formats in step automatically.
            SaveSheet(s,dsGLMonthlyReport , colsGLMonthlyReport.Select(n => n.FormattingId).ToArray<CellFormatting>(), tmpPath, sheetName);

        }
    }
}
