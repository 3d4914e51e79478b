/*
 * Builds the debit variation worksheet of the GL and activity workbook. It first defines 40
 * columns: four account identifier columns, then three blocks of twelve monthly amount columns.
 * Next, it turns the non-blank-account rows of the monthly variation into a data set. Finally, it
 * passes that data set and the per-column formats to SaveSheet. Columns are registered in display
 * order, so headers, row values and the format array all follow the sequence of AddColumn calls.
 */
using System.Data;
using System.Linq;

using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.Conflict;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Tools.Reporting;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities.Excel;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm
        : BaseXltmReport, IReportBuilder
    {
        /// <summary>
        /// Writes the sheet named sheetName through s, using tmpPath for saving, from the rows and
        /// period dates held by MonthlyVariation.
        /// </summary>
        protected void PopulateGLVarDebitSheet( ExcelFileCreator s, string sheetName, string tmpPath )
        {
            // Keeps one reference so every period header and the row list below come from the same
            // object.
            var monthlyVar = MonthlyVariation;

            // AddColumn order matters: both the data set and the formatting array built at the end
            // are read back in this order.
            var columns = new ExcelDataColumns<RPGLMonthlyVarValue>( m_UseDataConversion );
            // The four identifier columns take no explicit formatting, unlike the amount columns
            // below. This header is a literal, while the next two come from ColumnStrings.
            columns.AddColumn( "Compte", a => a.AccountNumber );
            columns.AddColumn( ColumnStrings.Col_Office, a => a.Office );
            columns.AddColumn( ColumnStrings.Col_Description, a => a.AccountName );
            columns.AddColumn( "Group", a => a.AccountGroupFlat );

            // Each header is a period date rendered with ToShortDateString, so its text follows
            // the current culture. Each value selector reads the D_ field with the same period
            // code as its header, which keeps a date and its amounts paired.
            columns.AddColumn( monthlyVar.Periods.YCM01.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM01  );
            columns.AddColumn( monthlyVar.Periods.YCM02.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM02  );
            columns.AddColumn( monthlyVar.Periods.YCM03.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM03  );
            columns.AddColumn( monthlyVar.Periods.YCM04.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM04  );
            columns.AddColumn( monthlyVar.Periods.YCM05.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM05  );
            columns.AddColumn( monthlyVar.Periods.YCM06.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM06  );
            columns.AddColumn( monthlyVar.Periods.YCM07.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM07  );
            columns.AddColumn( monthlyVar.Periods.YCM08.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM08  );
            columns.AddColumn( monthlyVar.Periods.YCM09.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM09  );
            columns.AddColumn( monthlyVar.Periods.YCM10.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM10  );
            columns.AddColumn( monthlyVar.Periods.YCM11.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM11  );
            columns.AddColumn( monthlyVar.Periods.YCM12.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YCM12  );

            // Second block of twelve periods, with the same header and selector pairing under the
            // YP1 codes.
            columns.AddColumn( monthlyVar.Periods.YP1M01.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M01  );
            columns.AddColumn( monthlyVar.Periods.YP1M02.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M02  );
            columns.AddColumn( monthlyVar.Periods.YP1M03.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M03  );
            columns.AddColumn( monthlyVar.Periods.YP1M04.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M04  );
            columns.AddColumn( monthlyVar.Periods.YP1M05.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M05  );
            columns.AddColumn( monthlyVar.Periods.YP1M06.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M06  );
            columns.AddColumn( monthlyVar.Periods.YP1M07.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M07  );
            columns.AddColumn( monthlyVar.Periods.YP1M08.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M08  );
            columns.AddColumn( monthlyVar.Periods.YP1M09.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M09  );
            columns.AddColumn( monthlyVar.Periods.YP1M10.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M10  );
            columns.AddColumn( monthlyVar.Periods.YP1M11.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M11  );
            columns.AddColumn( monthlyVar.Periods.YP1M12.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP1M12  );

            // Third block of twelve periods under the YP2 codes, which brings the total to 4 + 36
            // = 40 columns.
            columns.AddColumn( monthlyVar.Periods.YP2M01.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M01  );
            columns.AddColumn( monthlyVar.Periods.YP2M02.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M02  );
            columns.AddColumn( monthlyVar.Periods.YP2M03.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M03  );
            columns.AddColumn( monthlyVar.Periods.YP2M04.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M04  );
            columns.AddColumn( monthlyVar.Periods.YP2M05.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M05  );
            columns.AddColumn( monthlyVar.Periods.YP2M06.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M06  );
            columns.AddColumn( monthlyVar.Periods.YP2M07.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M07  );
            columns.AddColumn( monthlyVar.Periods.YP2M08.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M08  );
            columns.AddColumn( monthlyVar.Periods.YP2M09.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M09  );
            columns.AddColumn( monthlyVar.Periods.YP2M10.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M10  );
            columns.AddColumn( monthlyVar.Periods.YP2M11.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M11  );
            columns.AddColumn( monthlyVar.Periods.YP2M12.Value.ToShortDateString(), CellFormatting.Amount, a => a.D_YP2M12  );

            // Drops rows whose AccountNumber is null, empty or only whitespace. For example, rows
            // with "", "  " and "401" leave only the "401" row. ToList fixes the filtered set
            // before the data set is created.
            var dtGLVarDebitSheet = ExcelDataSet.CreateDataSet( columns, monthlyVar.Values.Where( a => string.IsNullOrWhiteSpace( a.AccountNumber ) == false ).ToList(), sheetName );
            // Passes one format per column, 40 entries in the same order as the columns, so each
            // amount column gets CellFormatting.Amount and the identifiers get AddColumn's
            // default.
            SaveSheet( s, dtGLVarDebitSheet, columns.Select(a => a.Formatting).ToArray(), tmpPath, sheetName );
        }
    }
}
