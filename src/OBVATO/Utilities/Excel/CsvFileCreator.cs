/*
 * Writes DataTable contents as semicolon-separated CSV through CsvWriter, from a single DataSet,
 * from a sequence of paged DataSets, or from a set of DataRows, and can also merge new rows into
 * an existing CSV file. Each path first writes a header row built from column names, then turns
 * each cell into a string. Null and DBNull become empty, Date or DateHour cells are read as OLE
 * Automation dates and printed with DateFormat and TimeFormat, and all other cells use ToString.
 * Rows are built inside an OverrideCurrentUICulture scope given the invariant culture, and cells
 * are taken by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// Simple Class to export CSV files from a data table.
    /// </summary>
    public class CsvFileCreator : IFileCreator
    {
        /// <summary>
        /// Defaults come from the invariant culture, so a date prints as MM/dd/yyyy and a time as
        /// HH:mm; for example the OA value 1.5 prints as 12/31/1899 under Date and as 12/31/1899
        /// 12:00 under DateHour.
        /// </summary>
        public CsvFileCreator()
        {
            DateFormat = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern;
            TimeFormat = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.ShortTimePattern;
            Encoding = System.Text.Encoding.UTF8;
        }

        /// <summary>
        /// A .NET date format string used for Date cells and as the first half of DateHour cells;
        /// it is always applied with the invariant culture.
        /// </summary>
        public string DateFormat { get; set; }
        /// <summary>
        /// Appended after DateFormat and a single space for DateHour cells.
        /// </summary>
        public string TimeFormat { get; set; }
        /// <summary>
        /// Passed to every CsvWriter this class creates.
        /// </summary>
        public System.Text.Encoding Encoding { get; set; }

        /// <summary>
        /// FileMode.Create makes a new file or truncates an existing one, and the file stream is
        /// closed when the call returns, after the stream overload has disposed its writer.
        /// </summary>
        public void ExportDataSet(DataSet ds, CellFormatting[] formatting, string destination)
        {
            using (FileStream stream = new FileStream(destination, FileMode.Create))
                ExportDataSet(ds, formatting, stream, true);
        }

        /// <summary>
        /// Same file handling as the single-DataSet overload, but it hands the paged input to the
        /// stream overload.
        /// </summary>
        public void ExportDataSet<T>(IEnumerable<DataSet> pagedDataset, ExcelDataColumns<T> columns, string destination)
        {
            using (FileStream stream = new FileStream(destination, FileMode.Create))
                this.ExportDataSet(pagedDataset, columns, stream);
        }

        /// <summary>
        /// Reads only the first table of each DataSet and takes cells by index, so column i of
        /// every page must line up with columns[i], whose BdColumn name goes into the header. Pages
        /// are consumed one at a time, so a lazily produced sequence needs only one page in memory.
        /// </summary>
        public void ExportDataSet<T>(IEnumerable<DataSet> pagedDataset, ExcelDataColumns<T> columns, System.IO.Stream destination)
        {
            CsvWriter writer = new CsvWriter(destination, Encoding, ';', true);

            CsvHeader export_header = new CsvHeader();
            for (int i = 0; i < columns.Count; i++)
            {    
                export_header.Add(new CsvFieldDefinition(columns[i].BdColumn.ColumnName, i, false));
            }

            writer.Write(export_header);            
            foreach (DataSet ds in pagedDataset)
            {
                using (new OBVATO.Utilities.OverrideCurrentUICulture(System.Globalization.CultureInfo.InvariantCulture))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        CsvRow row = new CsvRow();
                        for (int i = 0; i < columns.Count; i++)
                        {
                            object value = dr[i];
                            // There is no try/catch here, so a Date or DateHour cell that is not a
                            // boxed double throws an InvalidCastException and stops the export.
                            if (value != null && !(value is DBNull))
                            {
                                string row_value = "";
                                if (columns[i].Format == CellFormatting.Date)
                                {
                                    row_value = DateTime.FromOADate((double)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                                }
                                else if (columns[i].Format == CellFormatting.DateHour)
                                {
                                    row_value = DateTime.FromOADate((double)value).ToString(DateFormat + " " + TimeFormat, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    row_value = value.ToString();
                                }
                                row.Add(row_value);
                            }
                            else
                            {
                                row.Add("");
                            }
                        }
                        writer.Write(row);
                    }
                    // Each page is cleared and disposed right after its rows are written, so the
                    // DataSet objects yielded by pagedDataset cannot be used again afterwards.
                    ds.Clear();
                    ds.Dispose();
                }
            }
            // Disposed only after the last page, so one writer and one header cover the whole
            // sequence.
            writer.Dispose();
        }

        /// <summary>
        /// The header and each row take exactly formatting.Length columns from the first table, so
        /// the table needs at least that many columns and any extra ones are left out. The path
        /// overload passes true for dispose.
        /// </summary>
        public void ExportDataSet(DataSet ds, CellFormatting[] formatting, System.IO.Stream destination, bool dispose = true)
        {
            DataTable dt = ds.Tables[0];
            CsvWriter writer = new CsvWriter(destination, Encoding, ';', true);            

            CsvHeader export_header = new CsvHeader();
            for (int i = 0; i < formatting.Length; i++)
            {                
                export_header.Add(new CsvFieldDefinition(dt.Columns[i].ColumnName, i, false));
            }

            writer.Write(export_header);
            using (new OBVATO.Utilities.OverrideCurrentUICulture(System.Globalization.CultureInfo.InvariantCulture))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    CsvRow row = new CsvRow();
                    for (int i = 0; i < formatting.Length; i++)
                    {
                        object value = dr[i];
                        if (value != null && !(value is DBNull))
                        {
                            string row_value = "";
                            // Any exception while formatting, such as a Date cell that is not a
                            // double, falls back to the cell's plain ToString, so one bad cell
                            // does not stop the export.
                            try
                            {
                                if (formatting[i] == CellFormatting.Date)
                                {
                                    row_value = DateTime.FromOADate((double)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                                }
                                else if (formatting[i] == CellFormatting.DateHour)
                                {
                                    row_value = DateTime.FromOADate((double)value).ToString(DateFormat + " " + TimeFormat, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    row_value = value.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                row_value = value.ToString();
                            }
                            row.Add(row_value);
                        }
                        else
                        {
                            row.Add("");
                        }
                    }
                    writer.Write(row);
                }
            }

            // With dispose false the writer is flushed but not disposed, so buffered text reaches
            // destination while the writer object is left undisposed.
            if (dispose)
            {
                writer.Dispose();
            }
            else
            {
                writer.Flush();
            }
        }

        /// <summary>
        /// Exports the specified DataRows to the specified destination
        /// </summary>
        public void ExportDataRows(IEnumerable<DataRow> rows, DataColumn[] columns, CellFormatting[] formatting, string destination)
        {
            // Header names come from columns but the count comes from formatting, so columns needs
            // at least formatting.Length entries; each DataRow is still read by position and not
            // through those DataColumn objects.
            CsvHeader export_header = new CsvHeader();
            for (int i = 0; i < formatting.Length; i++)
            {
                export_header.Add(new CsvFieldDefinition(columns[i].ColumnName, i, false));
            }

            // The using block disposes the writer even when formatting a row throws.
            using (CsvWriter writer = new CsvWriter(destination, false, Encoding, ';', true))
            {
                writer.AutoFlush = true;
                writer.Write(export_header);
                using (new OBVATO.Utilities.OverrideCurrentUICulture(System.Globalization.CultureInfo.InvariantCulture))
                {
                    foreach (DataRow dr in rows)
                    {
                        CsvRow row = new CsvRow();
                        for (int i = 0; i < formatting.Length; i++)
                        {
                            object value = dr[i];
                            if (value != null && !(value is DBNull))
                            {
                                string row_value = "";
                                if (formatting[i] == CellFormatting.Date)
                                {
                                    row_value = DateTime.FromOADate((double)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                                }
                                else if (formatting[i] == CellFormatting.DateHour)
                                {
                                    row_value = DateTime.FromOADate((double)value).ToString(DateFormat + " " + TimeFormat, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    row_value = value.ToString();
                                }
                                row.Add(row_value);
                            }
                            else
                            {
                                row.Add("");
                            }
                        }
                        writer.Write(row);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the DataRows in the specified output csv file. Replaces CsvRows from the output where the key is the same as in the input,
        /// and adds missing rows from the input based on their order in the csv file.
        /// </summary>
        /// <param name="comparer">Comparer must return 0 if both CsvRows are equal,
        /// 1 if the row in the file comes before the data row
        /// and -1 if the row in the file comes after the data row.</param>
        public void ReplaceDataRows(IEnumerable<DataRow> rows, DataColumn[] columns, CellFormatting[] formatting, Func<CsvRow, CsvRow, int> comparer, string destination)
        {            
            // Both the existing file and rows must already be in the order the comparer defines,
            // because the merge walks each of them once and never goes back.
            CsvHeader export_header = new CsvHeader();
            for (int i = 0; i < formatting.Length; i++)
            {
                export_header.Add(new CsvFieldDefinition(columns[i].ColumnName, i, false));
            }
            // Turns true once the reader returns null; after that each remaining data row is
            // simply appended.
            bool finish_file = false;
            // Output goes to a temporary file because destination is still open for reading, and
            // it is copied over destination only after the reader and writer are closed.
            string temp_file = OBVATO.Utilities.Singleton<OBVATO.Utilities.TempFileManager>.Instance.GetTempFileName();
            using (CsvReader reader = new CsvReader(destination, true, ';'))
            {                
                using (CsvWriter writer = new CsvWriter(temp_file, false, Encoding, ';', true))
                {
                    writer.AutoFlush = true;
                    using (new OBVATO.Utilities.OverrideCurrentUICulture(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        writer.Write(export_header);
                        CsvRow file_row = null;
                        // False means file_row still holds a row that was compared but not yet
                        // written, so the next data row must be compared with it instead of a
                        // newly read row.
                        bool read_next_line = true;                        
                        foreach (DataRow dr in rows)
                        {
                            bool skip = false;
                            CsvRow data_row = new CsvRow();
                            for (int i = 0; i < formatting.Length; i++)
                            {
                                object value = dr[i];
                                if (value != null && !(value is DBNull))
                                {
                                    string row_value = "";
                                    if (formatting[i] == CellFormatting.Date)
                                    {
                                        row_value = DateTime.FromOADate((double)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                                    }
                                    else if (formatting[i] == CellFormatting.DateHour)
                                    {
                                        row_value = DateTime.FromOADate((double)value).ToString(DateFormat + " " + TimeFormat, CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        row_value = value.ToString();
                                    }
                                    data_row.Add(row_value);
                                }
                                else
                                {
                                    data_row.Add("");
                                }
                            }

                            // Trace with file keys 1,3,5 and data keys 2,3: data 2 meets file 1
                            // (comparer 1, file row written), then file 3 (comparer -1, data 2
                            // written, 3 held). Data 3 matches the held 3 (comparer 0, data 3
                            // replaces it), and the tail loop then copies 5, giving 1,2,3,5.
                            while (!finish_file && !skip)
                            {
                                if (read_next_line)
                                {
                                    file_row = reader.ReadRow();
                                }
                                if (file_row == null)
                                {
                                    finish_file = true;
                                    // continue re-tests the loop condition, which is now false, so
                                    // control drops to the append below.
                                    continue;
                                }
                                int comparing_value = comparer(file_row, data_row);
                                if (comparing_value == 0)
                                {
                                    // Replace line                                    
                                    writer.Write(data_row);
                                    skip = true;
                                    read_next_line = true;
                                }
                                else if (comparing_value == 1)
                                {
                                    // Continue file parse, missing rows from CSV file
                                    writer.Write(file_row);
                                    read_next_line = true;
                                    continue;
                                }
                                else
                                {
                                    // Write new row to file, file row is bigger than the new row
                                    writer.Write(data_row);
                                    // The file row is not written yet; read_next_line false keeps
                                    // it as file_row for the next data row.
                                    skip = true;
                                    read_next_line = false;
                                }
                            }
                            // True for the row whose loop ended on a null read and for every data
                            // row after it, so these rows go to the end in input order.
                            if (finish_file)
                            {
                                writer.Write(data_row);
                            }
                        }
                        // Complete file till the end
                        if (!finish_file && !read_next_line)
                        {
                            // Writes the file row held back by the last -1 comparison; the tail
                            // loop only reads new rows and would never write it.
                            writer.Write(file_row);
                        }
                        // Copies the rest of the original file unchanged; when rows is empty, this
                        // copies every row the reader returns after the new header.
                        while (!finish_file)
                        {
                            CsvRow row = reader.ReadRow();
                            if (row != null)
                            {
                                writer.Write(row);
                            }
                            else
                            {
                                finish_file = true;
                            }
                        }
                    }
                }
            }
            // Destination is overwritten and the temporary file removed only when the temporary
            // file exists; an exception inside the using blocks skips this step and leaves
            // destination as it was.
            if (System.IO.File.Exists(temp_file))
            {
                System.IO.File.Copy(temp_file, destination, true);
                System.IO.File.Delete(temp_file);                
            }
        }

        /// <summary>
        /// Replaces carriage returns with spaces and keeps line feeds, so "a\r\nb" becomes "a \nb".
        /// </summary>
        private string SanitizeString(string value)
        {
            return value.Replace("\r", " ");            
        }
    }
}
