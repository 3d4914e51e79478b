/*
 * Builds Excel workbooks in Open XML format, with one worksheet per table, from typed
 * ExcelDataTable sequences or from DataSets, and edits existing workbook files. Every export first
 * calls DoSetStyleSheet, which appends seven cell formats and records in StyleIndexOffset where
 * they start. Each data cell's StyleIndex is then the integer value of its CellFormatting plus
 * that offset, so the enum values line up with the append order of those formats. Worksheets are
 * streamed through OpenXmlWriter, except in DoExportDataSet, which builds the sheet in memory and
 * is the only path that also writes column widths. ReplaceDataSet swaps one sheet's part in place
 * and forces recalculation when the file is next opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;


using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;


namespace OBVATO.Utilities.Excel
{
    public class ExcelFileCreator : IFileCreator
    {

        /// <summary>
        /// Backing field for Log, created on first use only.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// Defaults to the invariant culture's short date and short time patterns, and to a style
        /// offset of zero until DoSetStyleSheet sets the real one.
        /// </summary>
        public ExcelFileCreator()
        {
            DateFormat = CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern;
            TimeFormat = CultureInfo.InvariantCulture.DateTimeFormat.ShortTimePattern;
           
            StyleIndexOffset = 0;
        }

        /// <summary>
        /// A null or empty argument keeps the invariant-culture default set by the chained
        /// constructor.
        /// </summary>
        public ExcelFileCreator(string dateFormat, string timeformat) : this()
        {
            if (!string.IsNullOrEmpty(dateFormat)) DateFormat = dateFormat;
            if (!string.IsNullOrEmpty(timeformat)) TimeFormat = timeformat;
        }

        /// <summary>
        /// Turned into a custom number format code by DoSetStyleSheet, so it must be set before an
        /// export to have any effect.
        /// </summary>
        public string DateFormat
        {
            get; set;
        }

        public string TimeFormat { 
            get; set;
        }

        /// <summary>
        /// When true, exports create a template document type instead of a normal workbook.
        /// </summary>
        public bool IsTemplate { 
            get; set;
        }

        /// <summary>
        /// Count of cell formats that came before the seven appended by DoSetStyleSheet; every data
        /// cell adds it to its format index, so it must match the stylesheet of the document being
        /// written.
        /// </summary>
        public uint StyleIndexOffset { get; set; }

        /// <summary>
        /// Returns the sheet names in workbook order, or an empty array when there are no sheets;
        /// the file is opened for read and write even though it is only read.
        /// </summary>
        public String[] GetSheetNames(string destination)
        {
            var sheets = new String[0];

            using (var stream = new FileStream(destination, FileMode.Open, FileAccess.ReadWrite))
            using (var document = SpreadsheetDocument.Open(stream, true))
            {
                sheets = document.WorkbookPart.Workbook.Sheets.OfType<Sheet>().Select(x => x.Name.Value).ToArray();
            }

            return sheets;
        }

        /// <summary>
        /// Wraps the single table in an array and reuses the stream overload; no table progress is
        /// reported.
        /// </summary>
        public void ExportDataTable<T>(ExcelDataTable<T> dataTable, string destination, IProgress<T> rowProgress = null)
        {
            using (var filestream = new FileStream(destination, System.IO.FileMode.OpenOrCreate))
            {
                ExportDataTables(new ExcelDataTable<T>[] { dataTable }, filestream, rowProgress);
            }
        }

        public void ExportDataTables<T>(IEnumerable<ExcelDataTable<T>> dataTables, string destination, IProgress<T> rowProgress = null, IProgress<ExcelDataTable<T>> tableProgress = null)
        {
            using (var filestream = new FileStream(destination, System.IO.FileMode.OpenOrCreate))
            {
                ExportDataTables<T>(dataTables, filestream, rowProgress, tableProgress);
            }
        }

        /// <summary>
        /// Writes the workbook parts in a fixed order: the workbook with one book view, the
        /// stylesheet, an empty Sheets list, and then one worksheet part per table. Sheets are
        /// registered in enumeration order.
        /// </summary>
        public void ExportDataTables<T>(IEnumerable<ExcelDataTable<T>> dataTables, System.IO.Stream destination, IProgress<T> rowProgress = null, IProgress<ExcelDataTable<T>> tableProgress = null)
        {
            using (SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(destination, IsTemplate?SpreadsheetDocumentType.Template:SpreadsheetDocumentType.Workbook))
            {
                spreadSheet.AddWorkbookPart();

                spreadSheet.WorkbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();

                spreadSheet.WorkbookPart.Workbook.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.BookViews(new DocumentFormat.OpenXml.OpenXmlElement[] {  new DocumentFormat.OpenXml.Spreadsheet.WorkbookView() }) });

                // Must run before any rows are written, because it sets the StyleIndexOffset that
                // every cell uses.
                DoSetStyleSheet(spreadSheet.WorkbookPart);

                spreadSheet.WorkbookPart.Workbook.Sheets = new Sheets();

                foreach (var dataTable in dataTables)
                {
                    // Reported before the table's rows are written, so a listener sees each table
                    // just as work on it starts.
                    if (tableProgress != null)
                        tableProgress.Report(dataTable);

                    WorksheetPart worksheetPart = spreadSheet.WorkbookPart.AddNewPart<WorksheetPart>();

                    // Streams the sheet straight into the part instead of building it in memory;
                    // Close ends the part so it is complete before it is linked.
                    DocumentFormat.OpenXml.OpenXmlWriter writer = DocumentFormat.OpenXml.OpenXmlWriter.Create(worksheetPart);

                    WriteDataTable(dataTable, writer, rowProgress);

                    writer.Close();

                    var sheets = spreadSheet.WorkbookPart.Workbook.GetFirstChild<Sheets>();

                    string relationshipId = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart);

                    // Get a unique ID for the new sheet.
                    uint sheetId = 1;
                    // Sheet ids must be unique; with sheets 1 and 2 already listed, Max gives 2
                    // and the new sheet gets 3. Because Sheets was just emptied, the first table
                    // gets 1.
                    if (sheets.Elements<Sheet>().Any())
                    {
                        sheetId = sheets.Elements<Sheet>().Max(s => s.SheetId.Value) + 1;
                    }

                    // Append the new worksheet and associate it with the workbook.
                    DocumentFormat.OpenXml.Spreadsheet.Sheet sheet = new Sheet()
                    {
                        Id = relationshipId,
                        SheetId = sheetId,
                        Name = dataTable.Name
                    };
                    sheets.Append(sheet);
                }

       
            }
        }

      

         

      
        /// <summary>
        /// Writes a Worksheet holding a SheetData with one header row and then one row per data
        /// row, in column order. Row progress is reported before each row is built.
        /// </summary>
        public void WriteDataTable<T>(ExcelDataTable<T> dataTable, DocumentFormat.OpenXml.OpenXmlWriter writer, IProgress<T> rowProgress = null)
        {
            DocumentFormat.OpenXml.Spreadsheet.Row row = new DocumentFormat.OpenXml.Spreadsheet.Row();

            XmlWriterSettings readSetting = new XmlWriterSettings();
            readSetting.OmitXmlDeclaration = true;
            readSetting.ConformanceLevel = ConformanceLevel.Fragment;

            writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.Worksheet());

            writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.SheetData());

            foreach (var column in dataTable.Columns)
            {
                DocumentFormat.OpenXml.Spreadsheet.Cell cell = new DocumentFormat.OpenXml.Spreadsheet.Cell();
                cell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String;
                // The header text is the column's Caption, or its ColumnName when the caption is
                // null or empty.
                cell.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue((string.IsNullOrEmpty(column.BdColumn.Caption) ? column.BdColumn.ColumnName : column.BdColumn.Caption));
                row.AppendChild(cell);
            }

            writer.WriteElement(row);

            foreach (var dataRow in dataTable.Rows)
            {
                if (rowProgress != null)
                    rowProgress.Report(dataRow);

                var newRow = new DocumentFormat.OpenXml.Spreadsheet.Row();

                foreach (var column in dataTable.Columns)
                {

                    var newCell = new DocumentFormat.OpenXml.Spreadsheet.Cell();

                    // Normal cells are typed as text; every other format is typed as a number, so
                    // the value written must parse as a number.
                    if (column.Format == CellFormatting.Normal)
                        newCell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String;
                    else
                        newCell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.Number;

                    string val = "";
                    object v = column.GetValue(dataRow);

                    // Null and DBNull become an empty cell value. Doubles use the invariant
                    // culture, so 1234.5 is written as "1234.5" under any current culture; every
                    // other value, dates included, uses its own ToString.
                    if (v != null && !(v is System.DBNull))
                    {
                        if (column.BdColumn.DataType == typeof(double))
                            val = ((double)v).ToString(CultureInfo.InvariantCulture);
                        else
                            val = v.ToString();
                    }

                    newCell.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(val);
                    // For example, with an offset of 3 a Format whose integer value is 3 gets
                    // StyleIndex 6, which is the fourth of the appended formats, the date one.
                    newCell.StyleIndex = (UInt32Value)(uint)column.Format + StyleIndexOffset;
                    newRow.AppendChild(newCell);
                }

                // Goes through the wrapper that logs the cell texts of a failing row before the
                // exception propagates.
                WriteElement(writer, newRow);
            }
            
            // Closes SheetData first and Worksheet second, in the reverse order they were opened.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses the streaming DataSet path, so no column widths are written.
        /// </summary>
        public void ExportDataSet(DataSet ds, CellFormatting[] formatting, string destination)
        {
            using (var filestream = new FileStream(destination, System.IO.FileMode.OpenOrCreate))
            {
                DoExportDataSet_Writer(ds, formatting, filestream);
            }
        }

        public void ExportDataSet(DataSet ds, CellFormatting[] formatting, MemoryStream destination)
        {
            DoExportDataSet_Writer(ds, formatting, destination);

            // Rewinds the stream after the package has been written, so the caller can read the
            // file from the start.
            destination.Seek(0, System.IO.SeekOrigin.Begin);
        }

        /// <summary>
        /// In-memory path: each sheet gets a Columns element sized from formatting, an empty
        /// SheetData, a registration in Sheets, and then its rows through DoExportSheet. The whole
        /// tree is saved when the document is disposed.
        /// </summary>
        public void DoExportDataSet(DataSet ds, CellFormatting[] formatting, Stream destination)
        {
            using (SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(destination, IsTemplate?SpreadsheetDocumentType.Template:SpreadsheetDocumentType.Workbook))
            {
                spreadSheet.AddWorkbookPart();
                spreadSheet.WorkbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();

                spreadSheet.WorkbookPart.Workbook.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.BookViews(new DocumentFormat.OpenXml.OpenXmlElement[] {  new DocumentFormat.OpenXml.Spreadsheet.WorkbookView() }) });

                DoSetStyleSheet(spreadSheet.WorkbookPart);

                spreadSheet.WorkbookPart.Workbook.Sheets = new Sheets();

                foreach (DataTable table in ds.Tables)
                {
                    WorksheetPart worksheetPart = spreadSheet.WorkbookPart.AddNewPart<WorksheetPart>();

                    worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();

                    // Columns is appended before SheetData because the worksheet schema requires
                    // cols to come before sheetData.
                    CreateColumns(worksheetPart.Worksheet, formatting);

                    var sheetData = new DocumentFormat.OpenXml.Spreadsheet.SheetData();
                  
                    worksheetPart.Worksheet.Append(sheetData);

                    var sheets = spreadSheet.WorkbookPart.Workbook.GetFirstChild<Sheets>();

                    string relationshipId = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart);

                    // Get a unique ID for the new sheet.
                    uint sheetId = 1;
                    if (sheets.Elements<Sheet>().Any())
                    {
                        sheetId = sheets.Elements<Sheet>().Max(s => s.SheetId.Value) + 1;
                    }


                    // Append the new worksheet and associate it with the workbook.
                    Sheet sheet = new Sheet()
                    {
                        Id = relationshipId,
                        SheetId = sheetId,
                        Name = table.TableName
                    };
                    sheets.Append(sheet);


                    // Rows are filled after the sheet is registered; this is safe because the DOM
                    // is only serialized when the document is disposed.
                    DoExportSheet(table, formatting, sheetData);
                 }
            }
        }

        /// <summary>
        /// Streaming counterpart of DoExportDataSet. Each table goes through DoExporWriter, so
        /// values are sanitized, but no column widths are written.
        /// </summary>
        public void DoExportDataSet_Writer(DataSet ds, CellFormatting[] formatting, Stream destination)
        {
            using (SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(destination, IsTemplate ? SpreadsheetDocumentType.Template: SpreadsheetDocumentType.Workbook))
            {
                spreadSheet.AddWorkbookPart();
                spreadSheet.WorkbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();

                spreadSheet.WorkbookPart.Workbook.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.BookViews(new DocumentFormat.OpenXml.OpenXmlElement[] {  new DocumentFormat.OpenXml.Spreadsheet.WorkbookView() }) });

                DoSetStyleSheet(spreadSheet.WorkbookPart);

                spreadSheet.WorkbookPart.Workbook.Sheets = new Sheets();

                foreach (DataTable table in ds.Tables)
                {

                    WorksheetPart worksheetPart = spreadSheet.WorkbookPart.AddNewPart<WorksheetPart>();
                  
                    DocumentFormat.OpenXml.OpenXmlWriter writer = DocumentFormat.OpenXml.OpenXmlWriter.Create(worksheetPart);
                    DoExporWriter(table, formatting, writer);
                    writer.Close();

                    var sheets = spreadSheet.WorkbookPart.Workbook.GetFirstChild<Sheets>();

                    string relationshipId = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart);

                    // Get a unique ID for the new sheet.
                    uint sheetId = 1;
                    if (sheets.Elements<Sheet>().Any())
                    {
                        sheetId = sheets.Elements<Sheet>().Max(s => s.SheetId.Value) + 1;
                    }


                    // Append the new worksheet and associate it with the workbook.
                    Sheet sheet = new Sheet()
                    {
                        Id = relationshipId,
                        SheetId = sheetId,
                        Name = table.TableName
                    };
                    sheets.Append(sheet);
                }
            }
        }

        /// <summary>
        /// Replaces the content of the sheet whose name matches sheet_name, ignoring case, with the
        /// first table of ds only. A new worksheet part is written, the sheet entry is pointed at
        /// it, and the old part is deleted. The stylesheet is not touched here, so the current
        /// StyleIndexOffset of this instance is used.
        /// </summary>
        public void ReplaceDataSet(DataSet ds, CellFormatting[] formatting, string destination, string sheet_name)
        {
            using (var stream = new FileStream(destination, FileMode.Open, FileAccess.ReadWrite))
            using (var document = SpreadsheetDocument.Open(stream, true))
            {                
                var workbookPart = document.WorkbookPart;
                
                var sheet = workbookPart.Workbook.Sheets.OfType<Sheet>().FirstOrDefault(x => sheet_name.Equals(x.Name, StringComparison.OrdinalIgnoreCase));
                // When no sheet matches, the data is not written, but the recalculation settings
                // below are still applied and saved.
                if (sheet != null)
                {

                    string relationshipId = sheet.Id.Value;
                    WorksheetPart worksheetPart = (WorksheetPart)workbookPart.GetPartById(relationshipId);


                    WorksheetPart newWorksheetPart = workbookPart.AddNewPart<WorksheetPart>();

                    string newWorksheetPartRelationshipId = workbookPart.GetIdOfPart(newWorksheetPart);

                    

                    // The new part is filled by streaming, so none of the old part's content,
                    // column widths included, is carried over.
                    DocumentFormat.OpenXml.OpenXmlWriter writer = DocumentFormat.OpenXml.OpenXmlWriter.Create(newWorksheetPart);
                    this.DoExporWriter(ds.Tables[0], formatting, writer);
                    writer.Close();
                    
                    // The sheet is repointed before the old part is deleted, so the workbook never
                    // references a removed part.
                    sheet.Id.Value = newWorksheetPartRelationshipId;

                    workbookPart.DeletePart(worksheetPart);
                    

                }

                // Force workbook calculation on load of the document
                if (workbookPart.Workbook.CalculationProperties == null)
                    workbookPart.Workbook.CalculationProperties = new CalculationProperties();
                workbookPart.Workbook.CalculationProperties.ForceFullCalculation = true;
                workbookPart.Workbook.CalculationProperties.FullCalculationOnLoad = true;
                if (workbookPart.CalculationChainPart != null)
                    workbookPart.DeletePart(workbookPart.CalculationChainPart);

            }
        }

        /// <summary>
        /// Deletes every custom document property whose name exactly matches, case included, one of
        /// propertyNames. With no names given, the file is never opened.
        /// </summary>
        public void RemoveCustomFileProperty(string destination, params string[] propertyNames)
        {
            if (propertyNames == null || propertyNames.Length == 0) return;

            using (var stream = new FileStream(destination, FileMode.Open, FileAccess.ReadWrite))
            using (var document = SpreadsheetDocument.Open(stream, true))
            {
                if (document.CustomFilePropertiesPart != null && document.CustomFilePropertiesPart.Properties != null)
                {
                    // Matches are copied with ToArray before Remove is called, so the property
                    // collection is not changed while it is being enumerated.
                    foreach (var prop in document.CustomFilePropertiesPart.Properties.Where(x => x is DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty && propertyNames.Contains(((DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty)x).Name.Value)).ToArray())
                        prop.Remove();
                }
            }
        }

        /// <summary>
        /// Clears sheetData, then writes a header from every table column, followed by one row per
        /// DataRow. Data cells are produced by index for each formatting entry, so formatting may
        /// not have more entries than the table has columns, and any extra columns get a header but
        /// no data.
        /// </summary>
        public void DoExportSheet(DataTable table, CellFormatting[] formatting, SheetData sheetData)
        {
            sheetData.RemoveAllChildren();

            var row = new Row();

            foreach (DataColumn column in table.Columns)
            {
                var cell = new Cell();
                cell.DataType = CellValues.String;
                cell.CellValue = new CellValue((string.IsNullOrEmpty(column.Caption) ? column.ColumnName : column.Caption));
                row.AppendChild(cell);
            }

            sheetData.AppendChild(row);


            foreach (DataRow table_row in table.Rows)
            {
                var newRow = new Row();

                for (int i = 0; i < formatting.Length; i++)
                {

                    var newCell = new Cell();

                    if (formatting[i] == CellFormatting.Normal)
                        newCell.DataType = CellValues.String;
                    else
                        newCell.DataType = CellValues.Number;

                    string val = "";
                    object v = table_row[i];
                    // Only DBNull gives an empty value. The double check comes first whatever the
                    // format; non-Normal DateTimes become OLE automation dates, so midnight on 1
                    // January 2000 is written as 36526, and non-Normal decimals use the invariant
                    // culture.
                    if (!(v is System.DBNull))
                    {
                        if (table.Columns[i].DataType == typeof(double))
                            val = ((double)v).ToString(CultureInfo.InvariantCulture);
                        else if (formatting[i] != CellFormatting.Normal && v is DateTime)
                            val = ((DateTime)v).ToOADate().ToString(CultureInfo.InvariantCulture);
                        else if (formatting[i] != CellFormatting.Normal && v is decimal)
                            val = ((decimal)v).ToString(CultureInfo.InvariantCulture);
                        else
                            val = v.ToString();
                    }

                    newCell.CellValue = new CellValue(val);
                    // The same formatting entry drives both the cell type and the style index, so
                    // the two stay consistent for each column.
                    newCell.StyleIndex = (UInt32Value)(uint)formatting[i] + StyleIndexOffset;
                    newRow.AppendChild(newCell);
                }

                sheetData.AppendChild(newRow);
            }
        }

        /// <summary>
        /// Same header and value rules as DoExportSheet, but the rows are streamed through the
        /// writer and data values pass through SanytizeExcelValue. Header captions are not
        /// sanitized. Expects a writer on an empty worksheet part and leaves it ready to be closed.
        /// </summary>
        public void DoExporWriter(DataTable table, CellFormatting[] formatting, DocumentFormat.OpenXml.OpenXmlWriter writer)
        {
            Row row = new Row();

            XmlWriterSettings readSetting = new XmlWriterSettings();
            readSetting.OmitXmlDeclaration = true;
            readSetting.ConformanceLevel = ConformanceLevel.Fragment;

            writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.Worksheet());

            writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.SheetData());

            foreach (DataColumn column in table.Columns)
            {
                var cell = new Cell();
                cell.DataType = CellValues.String;
                cell.CellValue = new CellValue((string.IsNullOrEmpty(column.Caption) ? column.ColumnName : column.Caption));
                row.AppendChild(cell);
            }

            writer.WriteElement(row);

            foreach (DataRow table_row in table.Rows)
            {
                var newRow = new Row();

                for (int i = 0; i < formatting.Length; i++)
                {
                    var newCell = new Cell();

                    if (formatting[i] == CellFormatting.Normal)
                        newCell.DataType = CellValues.String;
                    else
                        newCell.DataType = CellValues.Number;

                    string val = "";
                    object v = table_row[i];
                    if (!(v is System.DBNull))
                    {
                        if (table.Columns[i].DataType == typeof(double))
                            val = ((double)v).ToString(CultureInfo.InvariantCulture);
                        else if (formatting[i] != CellFormatting.Normal && v is DateTime)
                            val = ((DateTime)v).ToOADate().ToString(CultureInfo.InvariantCulture);
                        else if (formatting[i] != CellFormatting.Normal && v is decimal)
                            val = ((decimal)v).ToString(CultureInfo.InvariantCulture);
                        else
                            val = v.ToString();
                    }

                    newCell.CellValue = new CellValue(SanytizeExcelValue(val));
                    newCell.StyleIndex = (UInt32Value)(uint)formatting[i] + StyleIndexOffset;
                    newRow.AppendChild(newCell);
                }


                // Logs the cell texts of a row that cannot be written before the exception
                // propagates.
                WriteElement(writer, newRow);
            }
            
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Applies DoSetStyleSheet to an existing file. Each call appends two more numbering
        /// formats and seven more cell formats, and moves StyleIndexOffset on this instance to the
        /// newly appended formats.
        /// </summary>
        public void SetStyleSheet(string destination)
        {
            using (var stream = new FileStream(destination, FileMode.Open, FileAccess.ReadWrite))
            {
                using (var document = SpreadsheetDocument.Open(stream, true))
                {
                    DoSetStyleSheet(document.WorkbookPart);
                }
            }
        }

        /// <summary>
        /// Creates the styles part and a minimal stylesheet when they are missing: a regular and a
        /// bold 11-point font, one empty fill and one empty border, so index 0 of each exists. It
        /// then adds two date number formats and appends seven cell formats in this order: default,
        /// integers, big numbers, date, date-time, amount and percent.
        /// </summary>
        private void DoSetStyleSheet(WorkbookPart workbookPart)
        {
            var stylePart = workbookPart.WorkbookStylesPart;
            if (stylePart == null)
            {
                stylePart = workbookPart.AddNewPart<WorkbookStylesPart>();
            }


            var stylesheet = stylePart.Stylesheet;
            if (stylesheet == null)
            {
                stylesheet = new Stylesheet(
                    new Fonts(
                        new Font(
                            new FontSize() { Val = 11 },
                            new Color() { Rgb = "00000000" },
                            new FontName() { Val = "Calibri" }
                        ),
                        new Font(
                            new Bold(),
                            new FontSize() { Val = 11 },
                            new Color() { Rgb = "00000000" },
                            new FontName() { Val = "Calibri" }
                        )
                    ),
                    new Fills(
                       new Fill(new PatternFill() { PatternType = PatternValues.None })
                     ),
                    new Borders(
                        new Border(
                            new LeftBorder(),
                            new RightBorder(),
                            new TopBorder(),
                            new BottomBorder(),
                            new DiagonalBorder()
                        )
                    )
                 );


                stylePart.Stylesheet = stylesheet;
            }


            // Takes the highest existing custom numbering format id plus one, or 0 when there are
            // none; entries that are not numbering formats or have no id count as 0. For example,
            // ids 164 and 165 give 166.
            uint maxNumId = (uint)(stylesheet.NumberingFormats!=null && stylesheet.NumberingFormats.Count>0?stylesheet.NumberingFormats.Max(x => (x!=null && x is NumberingFormat && ((NumberingFormat)x).NumberFormatId.HasValue) ? ((NumberingFormat)x).NumberFormatId.Value+1 : 0):0);
            maxNumId = Math.Max(maxNumId, 164); // 164 is first custom. from opening a file in excel and re-saving the style order is re-arranged lower than 164

            // Format codes are the lowercased patterns: "dd/MM/yyyy" becomes "dd/mm/yyyy", and the
            // date-time code joins the date and time patterns with a space.
            var dateFormat = new NumberingFormat { NumberFormatId = maxNumId++, FormatCode = DateFormat.ToLower() };
            var dateTimeFormat = new NumberingFormat { NumberFormatId = maxNumId++, FormatCode = (DateFormat + " " + TimeFormat).ToLower() };

            if (stylesheet.NumberingFormats != null)
                stylesheet.NumberingFormats.Append(dateFormat, dateTimeFormat);
            else // must be inserted after the numbering list. if not we get a yellow message at opening the file
                stylesheet.NumberingFormats = new NumberingFormats(dateFormat, dateTimeFormat);
             
            // Integers and percent use built-in number format 1 ("0"), while big numbers and
            // amount use built-in format 2 ("0.00"). The two date formats point at the custom ids
            // created above.
            CellFormat def = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, };
            CellFormat integers = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, NumberFormatId = (UInt32)1, ApplyNumberFormat = true };
            CellFormat bignumbers = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, NumberFormatId = 2, ApplyNumberFormat = true };
            CellFormat date = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, NumberFormatId = dateFormat.NumberFormatId, ApplyNumberFormat = true };
            CellFormat dateTime = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, NumberFormatId = dateTimeFormat.NumberFormatId, ApplyNumberFormat = true };
            CellFormat amount = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, NumberFormatId = 2, ApplyNumberFormat = true };
            CellFormat percent = new CellFormat() { FontId = (UInt32)0, FillId = (UInt32)0, BorderId = (UInt32)0, NumberFormatId = 1, ApplyNumberFormat = true };


            if (stylesheet.CellFormats != null)
            {
                // The offset is the number of formats already present; for example, with 3
                // existing formats the appended default lands at index 3.
                StyleIndexOffset = (uint)stylesheet.CellFormats.Elements<CellFormat>().Count();
                stylesheet.CellFormats.Append(def, integers,bignumbers, date, dateTime, amount,percent);
            }
            else // must be inserted after the numbering list. if not we get a yellow message at opening the file
            {
                StyleIndexOffset = 0;
                // A new stylesheet has no CellFormats, so the appended formats start at index 0.
                stylesheet.CellFormats = new CellFormats(def, integers, bignumbers, date, dateTime, amount,percent);
            }


        }

        /// <summary>
        /// Adds one column definition per formatting entry, with a 1-based Min and Max equal to the
        /// column's position, and a fixed width for each format. An empty array adds no Columns
        /// element, and a format not listed in the switch gets a column with no width.
        /// </summary>
        public void CreateColumns(Worksheet ws, CellFormatting[] formatting)
        {
            if (formatting.Length > 0)
            {
                Columns columns = new Columns();

                for (uint i = 0; i < formatting.Length; i++)
                {
                    DocumentFormat.OpenXml.Spreadsheet.Column col = new DocumentFormat.OpenXml.Spreadsheet.Column() { Min = (i + 1), Max = (i + 1) };
                    switch (formatting[i])
                    {
                        case CellFormatting.Normal: col.Width = 22; col.CustomWidth = true; break;
                        case CellFormatting.Number: col.Width = 10.71; col.CustomWidth = true; break;
                        case CellFormatting.Amount: col.Width = 10.71; col.CustomWidth = true; break;
                        case CellFormatting.Date: col.Width = 13.14; col.CustomWidth = true; break;
                        case CellFormatting.DateHour: col.Width = 16.43; col.CustomWidth = true; break;
                        case CellFormatting.Percent: col.Width = 10.71; col.CustomWidth = true; break;
                        case CellFormatting.BigNumber: col.Width = 10.71; col.CustomWidth = true; break;
                    }
                    columns.Append(col);
                }

                ws.Append(columns);

            }
        }

        /// <summary>
        /// Removes the cached value of every formula cell in every worksheet, so the spreadsheet
        /// application has to recompute them. Cells with a formula but no cached value are skipped,
        /// and nothing is saved here.
        /// </summary>
        public void FlushCachedValues(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument doc)
        {
            doc.WorkbookPart.WorksheetParts.SelectMany(part => part.Worksheet.Elements<SheetData>())
                                           .SelectMany(data => data.Elements<Row>())
                                           .SelectMany(row => row.Elements<Cell>())
                                           .Where(cell => cell.CellFormula != null)
                                           .Where(cell => cell.CellValue != null)
                                           .ToList()
                                           .ForEach(cell => cell.CellValue.Remove());
        }

        /// <summary>
        /// Null or empty input is returned as is. Only the four control characters listed are
        /// removed; any other characters are left untouched.
        /// </summary>
        private string SanytizeExcelValue(string value)
        {
            // Remove CTRL+char from string 

            if (string.IsNullOrEmpty(value)) return value;

            foreach (char c in new[] { '\u0001', '\u0002', '\u000c', '\u001f' })
            {
                if (value.Contains(c))
                    value = value.Replace(new string(c, 1), "");
            }

            return value;
        }

        /// <summary>
        /// Writes one row; when the writer throws, it logs the exception with a message that lists
        /// each cell's text followed by a semicolon, then throws it again.
        /// </summary>
        private void WriteElement(DocumentFormat.OpenXml.OpenXmlWriter writer, DocumentFormat.OpenXml.Spreadsheet.Row newRow)
        {
            try
            {
                writer.WriteElement(newRow);
            }
            catch (Exception ex)
            {

                string val = "invalid line values : ";
                foreach (OpenXmlElement cell in newRow.ChildElements)
                {
                    val += cell.InnerText + ";";
                }

                Log.Error(ex, val);
                throw ex;
            }
        }

        /// <summary>
        /// Created on first access under the fixed name "ExcelFileCreator" and reused afterward.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log => m_logger ?? (m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("ExcelFileCreator"));
    }
}
