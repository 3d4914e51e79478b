/*
 * Exports a list of items to an Excel worksheet through Office interop, on a background task
 * behind a cancellable progress dialog. Callers set dataToPrint, optionally SplitDateColumn and
 * FooterData, and call SetColumns, which builds parallel header and binding lists; GenerateReport
 * then runs the export. DoGenerateReport obtains the Excel references, FillSheet clears the sheet
 * and writes a bold header in row 1, then writes one row per item with each cell evaluated through
 * ExcelColumnBindig, then the optional footer, and auto-fits the columns. Afterwards Excel is
 * shown, or closed on cancellation, and the COM references held in fields are released unless
 * DontReleaseObject is set.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Describes how one Excel column reads its value from an item: a binding path plus an optional
    /// converter, converter parameter and format.
    /// </summary>
    internal class ExcelColumnBindig
    {
        public ExcelColumnBindig(String bindingName)
        {
            BindingName = bindingName;
        }
        public ExcelColumnBindig(String bindingName, IValueConverter converter)
        {
            BindingName = bindingName;
            Converter = converter;
        }
        public ExcelColumnBindig(String bindingName, IValueConverter converter, Object converterParameter, String stringFormat)
        {
            BindingName = bindingName;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
        }
        public ExcelColumnBindig(JCColumnDefinition column)
        {
            BindingName = column.BindingName;
            Converter = column.Converter;
            ConverterParameter = column.ConverterParameter;
            StringFormat = column.StringFormat;
        }
        /// <summary>
        /// Expects column.Binding to be a Binding; its path string becomes the binding name.
        /// </summary>
        public ExcelColumnBindig(DataGridBoundColumn column)
        {
            var bind = column.Binding as Binding;
            BindingName = bind.Path.Path;
            Converter = bind.Converter;
            ConverterParameter = bind.ConverterParameter;
            StringFormat = bind.StringFormat;
        }

        /// <summary>
        /// Resolves the path against the item, blanks dates before 1900, turns the value into a
        /// string through any converter other than the two date converters, and then normalises the
        /// result with ConvertData.
        /// </summary>
        public object Eval(object item)
        {
            object value = null;
            // An empty path or "." makes the item itself the cell value.
            if (string.IsNullOrEmpty(BindingName) || BindingName.Equals("."))
            {
                value = item;
            }
            else
            {                
                value = System.Web.UI.DataBinder.Eval(item, BindingName);
            }            
            if(value is DateTime )
            {
                // Dates before 1900 export as empty cells; for example DateTime.MinValue, year 1,
                // returns null.
                if(((DateTime)value).Year < 1900)
                    return null;
            }
            if (Converter != null)
            {
                // We must set first the converter to a String. 
                // If not we might have problems when trying to set it later to the converter type, 
                // especially if the converter is a custom JCConverter(which cannot be inherited)
                if (!(Converter.GetType() == typeof(JCDateConverter)) &&
                     !(Converter.GetType() == typeof(JCDateTimeConverter)))
                {
                    value = Converter.Convert(value, typeof(String), ConverterParameter, null);
                }
            }            
            return ConvertData(value);
        }

        /// <summary>
        /// Reduces a value to something a cell can hold. Non-enum value types pass through
        /// unchanged, enums and other objects become their ToString text, and a collection becomes
        /// its first element, converted the same way. For example, a List&lt;int&gt; of 3 and 5
        /// gives 3, and an empty collection gives null.
        /// </summary>
        private object ConvertData(object data)
        {
            if (data != null)
            {
                Type type = data.GetType();

                if (type.IsValueType && !type.IsEnum)
                {
                    return data;
                }
                else
                {
                    if (type.GetInterface("ICollection") != null)  // IEnumerable is not enough, a string is considered IEnumerable...
                    {
                        return ConvertData(((IEnumerable)data).Cast<Object>().FirstOrDefault());
                    }
                    else
                    {
                        return data.ToString();
                    }
                }
            }
            return null;
        }

        public String BindingName { get; set; }
        public IValueConverter Converter { get; set; }
        public Object ConverterParameter { get; set; }
        public String StringFormat { get; set; }
    }

    public partial class ExportToExcel
    {
        #region Members
        /// <summary>
        /// Rows to export; null or empty makes the export do nothing.
        /// </summary>
        public IList dataToPrint = null;
        private List<ExcelColumnBindig> columnsBindings = null;
        private List<String> columnsHeaders = null;
        public String ExistingFilePath;
        private CancellationTokenSource cancelExport;
        /// <summary>
        /// Read by SetColumns, so it only takes effect when set before that call.
        /// </summary>
        public Boolean SplitDateColumn = false;
        /// <summary>
        /// When true, the COM references are kept after the export instead of being released.
        /// </summary>
        public bool DontReleaseObject = false;
        /// <summary>
        /// Maps a zero-based column index to a value for the row written right after the data. An
        /// index outside the header width throws, which ends in the export error message.
        /// </summary>
        public Dictionary<Int32, Object> FooterData = null;
        private String m_SheetName = null;

        private Microsoft.Office.Interop.Excel.Application _excelApp = null;
        private Microsoft.Office.Interop.Excel.Workbooks _books = null;
        private Microsoft.Office.Interop.Excel._Workbook _book = null;
        private Microsoft.Office.Interop.Excel.Sheets _sheets = null;
        private Microsoft.Office.Interop.Excel._Worksheet _sheet;
        private Microsoft.Office.Interop.Excel.Range _range = null;
        private object _optionalValue = System.Reflection.Missing.Value;
        private Microsoft.Office.Interop.Excel.Font _font = null;

        public String SheetName
        {
            get { return m_SheetName; }
            // Changing the name drops the cached worksheet; assigning the same name keeps it.
            set 
            {                
                if(value != m_SheetName)
                {
                    _sheet = null;
                    m_SheetName = value;
                }
            }
        }
        #endregion

        #region Initialization       

        /// <summary>
        /// Keeps only DataGridBoundColumn columns that have a header, and builds headers and
        /// bindings as parallel lists, so header j labels the value from binding j.
        /// </summary>
        public void SetColumns(System.Collections.Generic.IEnumerable<DataGridColumn> bindsTo)
        {
            var dataGridBoundColumns = bindsTo.Where(x => x.Header != null).OfType<DataGridBoundColumn>().ToList();

            columnsHeaders = dataGridBoundColumns.Select(x => x.Header.ToString()).ToList();
            columnsBindings = dataGridBoundColumns.Select(x => new ExcelColumnBindig(x)).ToList();
        }

        /// <summary>
        /// Icon columns are skipped. With SplitDateColumn, each date or date-time column is
        /// followed by four derived columns for week, day, month and year, so one date column named
        /// Due produces Due, Due Semaine, Due Jour, Due Mois and Due Annee.
        /// </summary>
        public void SetColumns(System.Collections.Generic.IEnumerable<JCColumnDefinition> bindsTo)
        {
            bindsTo = bindsTo.Where(x => x.Type != JCColumnDefinition.ColumnType.Icon);
            columnsHeaders = new List<String>();
            columnsBindings = new List<ExcelColumnBindig>();
            foreach (var column in bindsTo)
            {
                columnsHeaders.Add(column.Name.ToString());
                columnsBindings.Add(new ExcelColumnBindig(column));
                if (SplitDateColumn)
                {
                    if (column.Converter is JCDateConverter || column.Converter is JCDateTimeConverter)
                    {
                        columnsHeaders.Add(column.Name.ToString() + " Semaine");
                        columnsBindings.Add(new ExcelColumnBindig(column.BindingName, new JCDateToDateElementConverter(), "WEEK", ""));

                        columnsHeaders.Add(column.Name.ToString() + " Jour");
                        columnsBindings.Add(new ExcelColumnBindig(column.BindingName, new JCDateToDateElementConverter(), "DAY", ""));

                        columnsHeaders.Add(column.Name.ToString() + " Mois");
                        columnsBindings.Add(new ExcelColumnBindig(column.BindingName, new JCDateToDateElementConverter(), "MONTH", ""));

                        columnsHeaders.Add(column.Name.ToString() + " Annee");
                        columnsBindings.Add(new ExcelColumnBindig(column.BindingName, new JCDateToDateElementConverter(), "YEAR", ""));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Starts the export on a background task behind a progress dialog and returns what the
        /// progress model's Start returns. A new CancellationTokenSource is made for each run; the
        /// dialog's cancel action signals it, and DoGenerateReport polls it. ContinueWith ends the
        /// progress whether the export finished, was cancelled or failed.
        /// </summary>
        public bool GenerateReport()
        {
            cancelExport = new CancellationTokenSource();
            JCProgressModel m_Progress = new JCProgressModel(new JCProgress(), null);
            m_Progress.Title = UIStrings.TxtExportToExcelCommand;
            m_Progress.Progress.Description = UIStrings.Initialization;
            m_Progress.Progress.Maximum = Int64.MinValue;
            m_Progress.OnStartAction = () => Task.Factory.StartNew(() => DoGenerateReport(m_Progress.Progress)).ContinueWith(x => m_Progress.End());
            m_Progress.OnCancelAction = () => Task.Factory.StartNew(() => cancelExport.Cancel());
            return m_Progress.Start();
        }

        private void DoGenerateReport(JCProgress progress)
        {
            try
            {
                if ((dataToPrint == null) || (dataToPrint.Count <= 0))
                {
                    return;
                }
                if (CreateExcelRef())
                {
                    // Cancellation is checked both before and after filling. If it was requested,
                    // the workbook is closed without saving and Excel quits; otherwise Excel is
                    // made visible with the result.
                    if (!cancelExport.IsCancellationRequested)
                    {
                        FillSheet(progress);
                    }
                    if (cancelExport.IsCancellationRequested)
                    {
                        _book.Close(false);
                        _excelApp.Quit();
                    }
                    else
                    {
                        OpenReport();
                    }
                }
            }
            catch
            {
                // Any exception, including one from the interop calls, is reported with a generic
                // error and not rethrown.
                JCMsgBox.ShowError(UIStrings.ErrExportToExcel, "");
            }
            finally
            {
                // Releases from the sheet up to the application; null fields, as after an empty
                // data set, are skipped by ReleaseObject.
                if (!DontReleaseObject)
                {
                    ReleaseObject(_sheet);
                    ReleaseObject(_sheets);
                    ReleaseObject(_book);
                    ReleaseObject(_books);
                    ReleaseObject(_excelApp);
                }
            }
        }

        #region Process        

        private void OpenReport()
        {
            _excelApp.Visible = true;
        }

        /// <summary>
        /// Existing cell contents are cleared first, then the header goes into row 1 and the data
        /// below it.
        /// </summary>
        private void FillSheet(JCProgress progress)
        {
            progress.Description = "Destruction des anciennes données...";
            _sheet.Cells.Clear();
            progress.Description = "Ajout des entêtes...";
            var header = CreateHeader();

            WriteData(header, progress);
        }
        #region Place Data

        /// <summary>
        /// Writes item i to row i + 2 because row 1 holds the header, so the first item lands in
        /// A2. Cell values are evaluated binding by binding into one array as wide as the header.
        /// </summary>
        private void WriteData(Object[] header, JCProgress progress)
        {
            DateTime t = DateTime.Now;
            DateTime totalTimer = DateTime.Now;

            progress.Maximum = dataToPrint.Count;
            progress.Value = 0;
            object[] objs = new object[header.Length];
            for (int i = 0; i < dataToPrint.Count; i++)
            {
                // Leaves the remaining rows unwritten; DoGenerateReport then closes the workbook.
                if (cancelExport.IsCancellationRequested)
                {
                    return;
                }
                progress.Value = i;
                progress.Description = String.Format("Lignes exportées:\n{0}/{1}", i, dataToPrint.Count);
                // Updates the estimate at most once a second and never at value 0, which would
                // divide by zero. Remaining time is (maximum - value) / value times the elapsed
                // time: at 25 of 100 rows after 10 s it shows 0:00:30.
                if (DateTime.Now - t >= TimeSpan.FromSeconds(1) && progress.Value != 0)
                {
                    progress.Details = String.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}",
                                                        TimeSpan.FromSeconds(((double)(progress.Maximum - progress.Value) / progress.Value) * (DateTime.Now - totalTimer).TotalSeconds).ToString(@"h\:mm\:ss"),
                                                        (DateTime.Now - totalTimer).ToString(@"h\:mm\:ss"));
                    t = DateTime.Now;
                }
                var item = dataToPrint[i];
                for (int j = 0; j < columnsBindings.Count; j++)
                {
                    objs[j] = columnsBindings[j].Eval(item);
                }
                AddExcelRows(String.Format("A{0}", i + 2), 1, header.Length, objs);
            }

            // The footer row sits directly under the data: with 10 items, data fills rows 2 to 11
            // and the footer goes to A12. Columns without a footer value stay null.
            if (FooterData != null && FooterData.Any())
            {
                var objs2 = new object[header.Length];

                foreach (var footerItem in FooterData)
                {
                    objs2[footerItem.Key] = footerItem.Value;
                }
                AddExcelRows("A" + (dataToPrint.Count + 2).ToString(), 1, header.Length, objs2);
            }

            progress.Description = "Alignement des colonnes...";
            progress.Details = "";
            progress.Maximum = Int64.MinValue;
            // Covers the header row plus one row per item.
            AutoFitColumns("A1", dataToPrint.Count + 1, header.Length);
        }

        /// <summary>
        /// When no headers were set, the binding names serve as headers, so in that case the header
        /// count equals the binding count.
        /// </summary>
        private object[] CreateHeader()
        {
            List<object> list = new List<object>();
            if (columnsHeaders == null)
            {
                columnsHeaders = columnsBindings.Select(x => x.BindingName).ToList();
            }
            for (int l = 0; l < columnsHeaders.Count; l++)
            {
                list.Add(columnsHeaders[l]);
            }
            Object[] array = list.ToArray();
            AddExcelRows("A1", 1, array.Length, array);

            SetHeaderStyle();
            return array;
        }

        /// <summary>
        /// Bolds the font of the range currently held in _range; CreateHeader calls it right after
        /// writing row 1.
        /// </summary>
        private void SetHeaderStyle()
        {
            _font = _range.Font;
            _font.Bold = true;
        }
        #endregion Place Data

        #endregion Process
        #region Destructor        

        /// <summary>
        /// Releases one COM reference. A failure is shown in an error box rather than thrown, and a
        /// garbage collection runs after every call.
        /// </summary>
        private void ReleaseObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);                    
                }
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                JCMsgBox.ShowError(ex.Message.ToString(),"");
            }
            finally
            {
                GC.Collect();
            }
        }

        #endregion Destructor        
    }
}
