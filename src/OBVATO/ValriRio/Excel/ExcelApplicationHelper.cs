/*
 * Gets an Excel instance through COM, either the one already running or a new one started from the
 * CLSID given, and uses it to open an existing workbook or add a blank one. OpenDocument and
 * NewWorkbook each read the ExcelApplication property on every call, so nothing holds on to an
 * instance between calls. Errors from making windows visible or active are logged and swallowed,
 * so the workbook is still handed back. Logging goes through a logger that is created on first
 * use.
 */
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using Microsoft.Office.Interop.Excel;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
namespace OBVATO.ValriRio.Excel
{
    public  static class ExcelApplicationHelper
    {
        #region Excel App
        /// <summary>
        /// Set on the first read of Log and reused by every later call.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger m_logger;
        [System.Diagnostics.DebuggerStepThrough]
        private static Microsoft.Office.Interop.Excel.Application GetCurrentExcelApplication()
        {
            Microsoft.Office.Interop.Excel.Application excel = null;
            try
            {
                // GetActiveObject throws when no running Excel is registered, and the empty catch
                // turns that into null so the property falls back to starting a new instance.
                excel = Marshal.GetActiveObject("Excel.Application") as Microsoft.Office.Interop.Excel.Application;
            }
            catch
            {
            }
            return excel;
        }
        /// <summary>
        /// Attaches to a running Excel or starts one, retrying once after 500 ms, and always makes
        /// it visible.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Application ExcelApplication
        {
            get
            {
                Microsoft.Office.Interop.Excel.Application excel = GetCurrentExcelApplication();
                if (excel == null)
                {
                    try
                    {
                        // This first start attempt swallows its exception, so a failure leads on
                        // to the pause and the second attempt below.
                        excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    }
                    catch
                    {
                    }
                }
                if (excel == null)
                {
                    Thread.Sleep(500);
                    // The second attempt is outside any try, so if it fails the exception reaches
                    // the caller. OpenDocument catches it and returns null, while NewWorkbook lets
                    // it through.
                    excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                }
                if (excel != null)
                {
                    // A new instance may refuse Visible while it is still starting, so the call is
                    // retried once after a pause; a second failure reaches the caller.
                    try
                    {
                        excel.Visible = true;
                    }
                    catch
                    {
                        Thread.Sleep(500);
                        excel.Visible = true;
                    }
                }
                return excel;
            }
        }
        #endregion

        /// <summary>
        /// Returns null when the file does not exist, Excel is not available, or opening throws.
        /// </summary>
        public static Workbook OpenDocument(string path, bool visible = true, bool asTemplate = false)
        {
            Workbook ret = null;
            // The method logger wraps the whole body, so it is disposed after the open and the
            // window activation, whether they succeed or fail.
            using (var t = LoggerHelper.CreateMethodLogger(Log))
            {
                try
                {
                    // A path that does not exist falls through to the final return and yields null
                    // without touching Excel.
                    if (File.Exists(path))
                    {
                        Microsoft.Office.Interop.Excel.Application excel = ExcelApplication;

                        if (excel != null)
                        {
                            // The tenth Open argument is Editable; with true, a template file is
                            // opened for editing instead of a new workbook being made from it.
                            if (asTemplate)
                                ret = excel.Workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            else
                                ret = excel.Workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                            if (ret != null)
                            {
                                if (visible)
                                {
                                    try
                                    {
                                        // Window activation failures are only logged, so the
                                        // workbook is still returned.
                                        ret.Application.ActiveWindow.Visible = true;
                                        ret.Application.ActiveWindow.Activate();
                                    }
                                    catch (Exception e)
                                    {
                                        LoggerHelper.Exception(Log, e);
                                    }
                                }
                            }
                        }

                    }
                }
                catch
                {
                    try
                    {
                        // The property is read again and its result is discarded. This again
                        // attaches to or starts Excel and sets it visible, and any further failure
                        // is swallowed. ret still holds null when the Excel lookup or Open threw.
                        Application xl = ExcelApplication;
                    }
                    catch
                    {
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds a workbook to the Excel instance from ExcelApplication. This method has no try
        /// around getting Excel or around Workbooks.Add, so failures there reach the caller instead
        /// of turning into null.
        /// </summary>
        public static Workbook NewWorkbook(bool visible = true)
        {
            Workbook wb = null;

            var xl = ExcelApplication;
            if (xl != null)
            {
                // Hiding changes the whole Excel instance, including any workbooks the user
                // already has open.
                if (!visible)
                {
                    xl.Visible = false;
                }
                // With Type.Missing as the template argument, Add creates a new blank workbook
                // instead of one based on a template file.
                wb = xl.Workbooks.Add(Type.Missing);
                if (wb != null)
                {
                    // When visible is false, this step is skipped and the instance stays hidden as
                    // set above.
                    if (visible)
                    {
                        try
                        {
                            wb.Application.ActiveWindow.Visible = true;
                            wb.Application.ActiveWindow.Activate();
                        }
                        catch (Exception e)
                        {
                            LoggerHelper.Exception(Log, e);
                        }
                    }
                }
            }
            return wb;
        }
        /// <summary>
        /// The logger is created on first use under a fixed name that matches this class's full
        /// name, then kept in m_logger.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ValriRio.Excel.ExcelApplicationHelper"); return m_logger; } }
    }
}
