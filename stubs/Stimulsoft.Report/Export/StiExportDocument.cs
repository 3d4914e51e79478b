// Part of the Stimulsoft reporting stand-in (not served): writes what a StiReport rendered, its title, its
// variables and one table per data source, as PDF (iTextSharp.LGPLv2.Core), XLSX or DOCX (DocumentFormat.OpenXml).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Pdf = iTextSharp.text;
using PdfWriter = iTextSharp.text.pdf.PdfWriter;
using PdfPTable = iTextSharp.text.pdf.PdfPTable;
using BaseFont = iTextSharp.text.pdf.BaseFont;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Stimulsoft.Report.Export
{
    internal class StiExportDocument
    {
        private readonly string m_Title;
        private readonly List<string> m_Lines;
        private readonly IList<DataTable> m_Tables;
        private readonly CultureInfo m_Culture;

        public StiExportDocument(StiReport report)
        {
            m_Title = report.ReportName ?? string.Empty;
            m_Culture = string.IsNullOrEmpty(report.Culture) ? CultureInfo.CurrentCulture : new CultureInfo(report.Culture);
            m_Lines = report.Dictionary.Variables.Where(x => x.Value != null && !(x.Value is byte[]))
                .Select(x => x.Key + ": " + Format(x.Value)).ToList();
            m_Tables = report.RenderedTables;
        }

        private string Format(object value)
        {
            if (value == null || value is DBNull || value is byte[])
                return string.Empty;
            if (value is DateTime date)
                return date.TimeOfDay == TimeSpan.Zero ? date.ToString("d", m_Culture) : date.ToString("g", m_Culture);
            if (value is IFormattable formattable)
                return formattable.ToString(null, m_Culture);
            return value.ToString();
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is decimal
                || value is double || value is float || value is uint || value is ulong || value is ushort;
        }

        /// <summary>Packages need a seekable stream: the document is built in memory, then copied.</summary>
        private static void Write(Stream target, Action<Stream> write)
        {
            using (var memory = new MemoryStream())
            {
                write(memory);
                memory.Position = 0;
                memory.CopyTo(target);
                target.Flush();
            }
        }

        #region PDF
        /// <summary>
        /// No export settings are taken here, and the page is always Letter, turned to landscape
        /// when any table has more than 8 columns, with Helvetica text, whereas Stimulsoft lays out
        /// the report's own pages and fonts.
        /// </summary>
        public void WritePdf(Stream stream)
        {
            Write(stream, memory =>
            {
                bool wide = m_Tables.Any(x => x.Columns.Count > 8);
                var document = new Pdf.Document(wide ? Pdf.PageSize.Letter.Rotate() : Pdf.PageSize.Letter, 36, 36, 36, 36);
                PdfWriter writer = PdfWriter.GetInstance(document, memory);
                writer.CloseStream = false;
                document.Open();
                BaseFont regular = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
                BaseFont bold = BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.CP1252, false);
                if (m_Title.Length > 0)
                    document.Add(new Pdf.Paragraph(m_Title, new Pdf.Font(bold, 14)));
                foreach (var line in m_Lines)
                    document.Add(new Pdf.Paragraph(line, new Pdf.Font(regular, 9)));
                foreach (var table in m_Tables.Where(x => x.Columns.Count > 0))
                {
                    document.Add(new Pdf.Paragraph(table.TableName, new Pdf.Font(bold, 11)) { SpacingBefore = 10, SpacingAfter = 4 });
                    var pdfTable = new PdfPTable(table.Columns.Count) { WidthPercentage = 100, HeaderRows = 1 };
                    foreach (DataColumn column in table.Columns)
                        pdfTable.AddCell(new Pdf.Phrase(column.ColumnName, new Pdf.Font(bold, 7)));
                    foreach (DataRow row in table.Rows)
                    {
                        foreach (var value in row.ItemArray)
                            pdfTable.AddCell(new Pdf.Phrase(Format(value), new Pdf.Font(regular, 7)));
                    }
                    document.Add(pdfTable);
                }
                document.Close();
            });
        }
        #endregion

        #region XLSX
        /// <summary>
        /// Of the settings only DataExportMode is read, and each table always gets its own sheet;
        /// the other Excel export settings change nothing here, unlike Stimulsoft.
        /// </summary>
        public void WriteXlsx(Stream stream, StiExcel2007ExportSettings settings)
        {
            Write(stream, memory =>
            {
                using (var document = SpreadsheetDocument.Create(memory, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = document.AddWorkbookPart();
                    workbookPart.Workbook = new S.Workbook();
                    var sheets = workbookPart.Workbook.AppendChild(new S.Sheets());
                    var names = new HashSet<string>();
                    var tables = m_Tables.Count > 0 ? m_Tables : new List<DataTable> { new DataTable(m_Title) };
                    uint sheetId = 1;
                    foreach (var table in tables)
                    {
                        var rows = new List<IEnumerable<object>>();
                        if (settings.DataExportMode == StiDataExportMode.DataAndHeadersFooters || settings.DataExportMode == StiDataExportMode.AllBands)
                        {
                            if (m_Title.Length > 0)
                                rows.Add(new object[] { m_Title });
                            rows.AddRange(m_Lines.Select(x => new object[] { x }));
                        }
                        if (settings.DataExportMode != StiDataExportMode.Data)
                            rows.Add(table.Columns.Cast<DataColumn>().Select(x => x.ColumnName));
                        rows.AddRange(table.Rows.Cast<DataRow>().Select(x => x.ItemArray));

                        var sheetData = new S.SheetData();
                        uint rowIndex = 1;
                        foreach (var values in rows)
                        {
                            var row = new S.Row { RowIndex = rowIndex };
                            int columnIndex = 0;
                            foreach (var value in values)
                                row.Append(Cell(ColumnName(columnIndex++) + rowIndex, value));
                            sheetData.Append(row);
                            rowIndex++;
                        }
                        WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        worksheetPart.Worksheet = new S.Worksheet(sheetData);
                        sheets.Append(new S.Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId++, Name = SheetName(table.TableName, names) });
                    }
                    workbookPart.Workbook.Save();
                }
            });
        }

        private S.Cell Cell(string reference, object value)
        {
            if (IsNumber(value))
                return new S.Cell { CellReference = reference, DataType = S.CellValues.Number, CellValue = new S.CellValue(Convert.ToString(value, CultureInfo.InvariantCulture)) };
            return new S.Cell { CellReference = reference, DataType = S.CellValues.InlineString, InlineString = new S.InlineString(new S.Text(Format(value))) };
        }

        private static string ColumnName(int index)
        {
            string name = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
                name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }

        /// <summary>Sheet names are unique, at most 31 characters, without []:*?/\.</summary>
        private static string SheetName(string name, HashSet<string> used)
        {
            string clean = new string((string.IsNullOrWhiteSpace(name) ? "Sheet" : name).Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
            clean = clean.Length > 31 ? clean.Substring(0, 31) : clean;
            string result = clean;
            for (int i = 2; !used.Add(result); i++)
                result = clean.Substring(0, Math.Min(clean.Length, 28)) + "_" + i;
            return result;
        }
        #endregion

        #region DOCX
        /// <summary>
        /// Of the settings only UsePageHeadersAndFooters is read, and the page header it adds holds
        /// only the title; the other Word export settings change nothing here, unlike Stimulsoft.
        /// </summary>
        public void WriteDocx(Stream stream, StiWord2007ExportSettings settings)
        {
            Write(stream, memory =>
            {
                using (var document = WordprocessingDocument.Create(memory, WordprocessingDocumentType.Document))
                {
                    MainDocumentPart mainPart = document.AddMainDocumentPart();
                    var body = new W.Body();
                    if (settings.UsePageHeadersAndFooters)
                    {
                        HeaderPart headerPart = mainPart.AddNewPart<HeaderPart>();
                        headerPart.Header = new W.Header(Paragraph(m_Title, true));
                        body.Append(new W.SectionProperties(new W.HeaderReference { Type = W.HeaderFooterValues.Default, Id = mainPart.GetIdOfPart(headerPart) }));
                    }
                    else if (m_Title.Length > 0)
                    {
                        body.Append(Paragraph(m_Title, true));
                    }
                    foreach (var line in m_Lines)
                        body.InsertBefore(Paragraph(line, false), body.GetFirstChild<W.SectionProperties>());
                    foreach (var table in m_Tables.Where(x => x.Columns.Count > 0))
                    {
                        body.InsertBefore(Paragraph(table.TableName, true), body.GetFirstChild<W.SectionProperties>());
                        body.InsertBefore(Table(table), body.GetFirstChild<W.SectionProperties>());
                    }
                    mainPart.Document = new W.Document(body);
                    mainPart.Document.Save();
                }
            });
        }

        private static W.Paragraph Paragraph(string text, bool bold)
        {
            var run = new W.Run(new W.Text(text ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve });
            if (bold)
                run.PrependChild(new W.RunProperties(new W.Bold()));
            return new W.Paragraph(run);
        }

        private W.Table Table(DataTable table)
        {
            var border = new W.TableBorders(
                new W.TopBorder { Val = W.BorderValues.Single, Size = 4 }, new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 }, new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 }, new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 });
            var result = new W.Table(new W.TableProperties(border));
            result.Append(new W.TableRow(table.Columns.Cast<DataColumn>().Select(x => new W.TableCell(Paragraph(x.ColumnName, true)))));
            foreach (DataRow row in table.Rows)
                result.Append(new W.TableRow(row.ItemArray.Select(x => new W.TableCell(Paragraph(Format(x), false)))));
            return result;
        }
        #endregion
    }
}
