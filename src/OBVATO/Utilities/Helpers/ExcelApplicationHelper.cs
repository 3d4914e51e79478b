/*
 * Obtains Excel through COM interop in two ways. ExcelApplication attaches to a running Excel
 * instance, or starts a new one, and makes it visible. ExportExcelToCSV starts its own hidden
 * instance, converts one workbook to CSV and shuts that instance down. Only the export path
 * releases its COM references, through ReleaseObject.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using System.Threading;

namespace OBVATO.Utilities.Helpers
{
    public static class ExcelApplicationHelper
    {
        [System.Diagnostics.DebuggerStepThrough]
        static Application GetCurrentWordApplication()
        {
            Application wordApp = null;
            try
            {
                // GetActiveObject throws when no Excel instance is registered as running; the
                // empty catch turns that into a null return.
                wordApp = Marshal.GetActiveObject("Excel.Application") as Application;
            }
            catch
            {
            }
            return wordApp;
        }

        /// <summary>
        /// Each read repeats the lookup, so two reads can return different instances if Excel
        /// closed in between.
        /// </summary>
        public static Application ExcelApplication
        {
            get
            {
                Application app = GetCurrentWordApplication();

                if (app == null)
                {
                    try
                    {
                        app = new Application();
                    }
                    catch
                    {
                    }
                }

                if (app == null)
                {
                    // The second construction is not wrapped, so a failure here propagates to the
                    // caller after the 500 ms pause.
                    Thread.Sleep(500);
                    app = new Application();
                }

                if (app != null)
                {
                    try
                    {
                        // Setting Visible is retried once after 500 ms; a second failure
                        // propagates.
                        app.Visible = true;
                    }
                    catch
                    {
                        Thread.Sleep(500);
                        app.Visible = true;
                    }
                }

                return app;
            }
        }

        public static bool ExportExcelToCSV(string inputPath, string outputPath)
        {
            bool operationSuccess = false;
            Application ExcelApp = null;
            Workbooks workbooks = null;
            Workbook wb = null;

            try
            {
                //Creating and intializing excel application / hiding app
                ExcelApp = new Application();
                // The export runs hidden in its own instance, separate from any session the user has open.
                ExcelApp.Visible = false;

                //Collecting open workbooks
                workbooks = ExcelApp.Workbooks;

                //Openning input excel and saving to csv
                wb = workbooks.Open(inputPath);
                // The workbook is written as CSV to outputPath. operationSuccess is set only after
                // this completes, so any exception before it yields false.
                wb.SaveAs(outputPath, XlFileFormat.xlCSV);

                operationSuccess = true;
            }
            catch
            {
            }
            finally
            {
                //closing excel app
                if (wb != null)
                {
                    // Close(false) closes the workbook without saving changes.
                    try { wb.Close(false); } catch { }
                }
                // Quit only affects the instance started here.
                if (ExcelApp != null)
                {
                    try { ExcelApp.Quit(); } catch { }
                }

                //cleaning
                ReleaseObject(wb);
                // References are released workbook first, then the collection, then the
                // application, after Close and Quit have run.
                ReleaseObject(workbooks);
                ReleaseObject(ExcelApp);
            }

            return operationSuccess;
        }

        /// <summary>
        /// Decrements the runtime callable wrapper's reference count; release errors are ignored.
        /// </summary>
        private static void ReleaseObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                }
                obj = null;
            }
            catch
            {
            }
            finally
            {
                // Runs a full collection on every call, so one export triggers three.
                GC.Collect();
            }
        }

    }
}
