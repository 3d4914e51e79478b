/*
 * Exports a one-row DataSet to a new workbook, then replaces the same sheet from the same data,
 * naming it in lowercase. It opens the result read-only with the Open XML SDK and reads every
 * cell's text in document order. After the replace there is still exactly one worksheet, as Single
 * requires.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OBVATO.Utilities.Excel;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class ExcelFileCreatorTests
    {
        // A report refills a sheet of a workbook that this class wrote: the date and the amount go
        // into their numeric cells as numbers.
        [Fact]
        public void ReplacingASheetOfItsOwnWorkbookWritesDatesAndAmountsAsNumbers()
        {
            var ds = new DataSet();
            DataTable table = ds.Tables.Add("Sheet");
            table.Columns.Add("Day", typeof(DateTime));
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add(new DateTime(2024, 3, 4), 1234.5m);
            var formatting = new[] { CellFormatting.Date, CellFormatting.Amount };
            string path = Path.GetTempFileName();
            var creator = new ExcelFileCreator();
            creator.ExportDataSet(ds, formatting, path);
            creator.ReplaceDataSet(ds, formatting, path, "sheet");

            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path, false))
            {
                string[] cells = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Cell>().Select(x => x.InnerText).ToArray();
                // The header row keeps the column names. The date is stored as its spreadsheet
                // serial day number and the decimal is stored with a point, both as numbers rather
                // than formatted text.
                Assert.Equal(new[] { "Day", "Amount", "45355", "1234.5" }, cells);
            }
            File.Delete(path);
        }
    }
}
