// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel); the program declares Range and Font (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, Guid("1bfe9981-03c7-54f3-863d-37625c58221e"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        Window ActiveWindow { get; }
        bool Visible { get; set; }
        bool DisplayAlerts { get; set; }
        bool ScreenUpdating { get; set; }
        void Quit();
    }

    [ComImport, Guid("00024500-0000-0000-C000-000000000046"), ClassInterface(ClassInterfaceType.None)]
    public class ApplicationClass
    {
    }

    [ComImport, Guid("59882842-f561-55e6-9a98-3d965eff6c7a"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Workbooks
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Workbook Add([Optional] ref object Template);
        Workbook Open(string Filename, [Optional] ref object UpdateLinks, [Optional] ref object ReadOnly, [Optional] ref object Format, [Optional] ref object Password, [Optional] ref object WriteResPassword, [Optional] ref object IgnoreReadOnlyRecommended, [Optional] ref object Origin, [Optional] ref object Delimiter, [Optional] ref object Editable, [Optional] ref object Notify, [Optional] ref object Converter, [Optional] ref object AddToMru, [Optional] ref object Local, [Optional] ref object CorruptLoad);
    }

    [ComImport, Guid("d20f8497-ac53-5fde-8cf9-604901de9426"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Workbook
    {
        Application Application { get; }
        object CustomDocumentProperties { get; }
        string FullName { get; }
        string Name { get; }
        bool Saved { get; set; }
        Sheets Worksheets { get; }
        Sheets Sheets { get; }
        void Save();
        /// <summary>
        /// The parameter list stops after CreateBackup; Excel's SaveAs also takes AccessMode,
        /// ConflictResolution, AddToMru, TextCodepage, TextVisualLayout and Local, which cannot be
        /// passed here.
        /// </summary>
        void SaveAs([Optional] ref object Filename, [Optional] ref object FileFormat, [Optional] ref object Password, [Optional] ref object WriteResPassword, [Optional] ref object ReadOnlyRecommended, [Optional] ref object CreateBackup);
        void Close([Optional] ref object SaveChanges, [Optional] ref object Filename, [Optional] ref object RouteWorkbook);
        void ExportAsFixedFormat(XlFixedFormatType Type, [Optional] ref object Filename, [Optional] ref object Quality, [Optional] ref object IncludeDocProperties, [Optional] ref object IgnorePrintAreas, [Optional] ref object From, [Optional] ref object To, [Optional] ref object OpenAfterPublish, [Optional] ref object FixedFormatExtClassPtr);
        void Activate();
    }

    [ComImport, Guid("aa54aacc-62ca-5a8a-b44e-01441d14fddf"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Workbook : _Workbook
    {
    }

    [ComImport, Guid("ade21bee-9643-5fd0-bac6-95099849e1b6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Sheets
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        object this[object Index] { get; }
        object Add([Optional] ref object Before, [Optional] ref object After, [Optional] ref object Count, [Optional] ref object Type);
    }

    [ComImport, Guid("6750eed1-e146-5ed1-9694-f1e54db73d9e"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Worksheet
    {
        /// <summary>
        /// Cells is typed dynamic here, and get_Range also returns dynamic, where Excel's object
        /// model types both as Range, so calls on them bind at run time without compile-time
        /// checks.
        /// </summary>
        dynamic Cells { get; }
        string Name { get; set; }
        dynamic get_Range(object Cell1, [Optional] object Cell2);
        void Activate();
    }

    [ComImport, Guid("d33cb13b-294d-58c1-8aba-9a333cd69621"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Worksheet : _Worksheet
    {
    }

    [ComImport, Guid("257e75a1-95d2-5c06-b2ca-e5d3fb54f849"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Window
    {
        bool Visible { get; set; }
        string Caption { get; set; }
        void Activate();
    }

    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143,
        xlCSV = 6,
        xlTemplate = 17,
        xlExcel12 = 50,
        xlOpenXMLWorkbook = 51,
        xlOpenXMLWorkbookMacroEnabled = 52,
        xlOpenXMLTemplateMacroEnabled = 53,
        xlOpenXMLTemplate = 54,
        xlOpenDocumentSpreadsheet = 60,
    }

    public enum XlFixedFormatType
    {
        xlTypePDF = 0,
        xlTypeXPS = 1,
    }
}
