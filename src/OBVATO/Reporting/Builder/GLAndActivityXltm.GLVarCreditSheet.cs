/*
 * Fills one worksheet with per-account monthly amounts. PopulateGLVarCreditSheet reads the
 * MonthlyVariation property, which fetches the data on first use and caches it in
 * m_MonthlyVariation for later calls. It then declares four descriptive columns and thirty-six
 * amount columns whose headers come from the period dates. Filtered rows are packed into a DataSet
 * named after the sheet and passed, with the column styles, to SaveSheet.
 */
using System.Data;
using System.Linq;
using System.Threading;
using OBVATO.Business.Model;
using OBVATO.SYRANOR.BLL.SYRANORBuilders.GLAndActivity;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Excel;
using OBVATO.Reporting;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {

        /// <summary>
        /// Column order on the sheet follows the order of the AddColumn calls: account number,
        /// office, name and group, then the YCM, YP1M and YP2M months. Reordering these calls moves
        /// both the headers and the styles.
        /// </summary>
        protected void PopulateGLVarCreditSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            // Reading the property here triggers the fetch if no earlier call has done so. The
            // same cached object then supplies both the header dates and the rows.
            RpGLMonthlyVariation data = this.MonthlyVariation;
            //-----------------------------------------------------------
            // Création du DataTable et ajout des données
            //-----------------------------------------------------------
            var dataSet = new ExcelDataColumns<RPGLMonthlyVarValue>(m_UseDataConversion);
            // These four descriptive columns use General formatting, so their values are written
            // without amount formatting.
            dataSet.AddColumn("Compte", CellFormatting.General, r => r.AccountNumber);
            dataSet.AddColumn(ColumnStrings.Col_Office, CellFormatting.General, r => r.Office);
            dataSet.AddColumn(ColumnStrings.Col_Description, CellFormatting.General, r => r.AccountName);
            dataSet.AddColumn("Group", CellFormatting.General, r => r.AccountGroupFlat);

            // Headers are the period dates formatted with ToShortDateString, so their text depends
            // on the current culture. Each Value call throws InvalidOperationException if that
            // period date is null, so all thirty-six dates must be set before this sheet can be
            // built.
            dataSet.AddColumn(data.Periods.YCM01.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM01);
            dataSet.AddColumn(data.Periods.YCM02.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM02);
            dataSet.AddColumn(data.Periods.YCM03.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM03);
            dataSet.AddColumn(data.Periods.YCM04.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM04);
            dataSet.AddColumn(data.Periods.YCM05.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM05);
            dataSet.AddColumn(data.Periods.YCM06.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM06);
            dataSet.AddColumn(data.Periods.YCM07.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM07);
            dataSet.AddColumn(data.Periods.YCM08.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM08);
            dataSet.AddColumn(data.Periods.YCM09.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM09);
            dataSet.AddColumn(data.Periods.YCM10.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM10);
            dataSet.AddColumn(data.Periods.YCM11.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM11);
            dataSet.AddColumn(data.Periods.YCM12.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YCM12);

            // Second block of twelve months, built the same way as the YCM block. Each header
            // pairs with the C_ field of the same suffix.
            dataSet.AddColumn(data.Periods.YP1M01.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M01);
            dataSet.AddColumn(data.Periods.YP1M02.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M02);
            dataSet.AddColumn(data.Periods.YP1M03.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M03);
            dataSet.AddColumn(data.Periods.YP1M04.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M04);
            dataSet.AddColumn(data.Periods.YP1M05.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M05);
            dataSet.AddColumn(data.Periods.YP1M06.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M06);
            dataSet.AddColumn(data.Periods.YP1M07.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M07);
            dataSet.AddColumn(data.Periods.YP1M08.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M08);
            dataSet.AddColumn(data.Periods.YP1M09.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M09);
            dataSet.AddColumn(data.Periods.YP1M10.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M10);
            dataSet.AddColumn(data.Periods.YP1M11.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M11);
            dataSet.AddColumn(data.Periods.YP1M12.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP1M12);

            // Third and last block of twelve months. This brings the sheet to forty columns in
            // total.
            dataSet.AddColumn(data.Periods.YP2M01.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M01);
            dataSet.AddColumn(data.Periods.YP2M02.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M02);
            dataSet.AddColumn(data.Periods.YP2M03.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M03);
            dataSet.AddColumn(data.Periods.YP2M04.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M04);
            dataSet.AddColumn(data.Periods.YP2M05.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M05);
            dataSet.AddColumn(data.Periods.YP2M06.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M06);
            dataSet.AddColumn(data.Periods.YP2M07.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M07);
            dataSet.AddColumn(data.Periods.YP2M08.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M08);
            dataSet.AddColumn(data.Periods.YP2M09.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M09);
            dataSet.AddColumn(data.Periods.YP2M10.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M10);
            dataSet.AddColumn(data.Periods.YP2M11.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M11);
            dataSet.AddColumn(data.Periods.YP2M12.Value.ToShortDateString(), CellFormatting.Amount, r => r.C_YP2M12);

            // Only active accounts, and inactive ones with an amount, are written (IsActiveOrValue).
            DataSet set = ExcelDataSet.CreateDataSet(dataSet, data.Values.Where(r => r.IsActiveOrValue()).ToList(), sheetName);
            // The styles are taken from the column definitions in the order they were added,
            // matching the column order of the DataSet built just above.
            SaveSheet(s, set, dataSet.Select(c => c.Style).ToArray(), tmpPath, sheetName);
        }

        /// <summary>
        /// Contient les valeurs des mois (YCM01,..., YP1M01,...)
        /// </summary>
        public RpGLMonthlyVariation MonthlyVariation
        {
            get
            {
                // The fetch runs only while the cached value is null. A fetch that yields no
                // RpGLMonthlyVariation leaves the cache null, so the next read fetches again.
                if (m_MonthlyVariation == null)
                {
                    GLMonthlyVariationReport reportBuilder = new GLMonthlyVariationReport(this.UnrestrictedContext);
                    // Called with null and a null cancellation token, so this fetch cannot be
                    // cancelled from here. It uses UnrestrictedContext rather than a narrower
                    // context.
                    var resultTask = reportBuilder.FetchData(null, default(CancellationToken?));
                    // The as cast gives null instead of throwing when the result is not an
                    // RpGLMonthlyVariation. PopulateGLVarCreditSheet would then fail on its first
                    // data.Periods access.
                    m_MonthlyVariation = resultTask as RpGLMonthlyVariation;
                }
                return m_MonthlyVariation;
            }
        }
    }
}
