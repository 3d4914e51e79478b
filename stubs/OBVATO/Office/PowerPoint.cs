// Stand-in for the PowerPoint object model (Microsoft.Office.Interop.PowerPoint) (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport, Guid("17a07d2c-5827-5c5c-9b40-768457c6f674"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application
    {
        Presentations Presentations { get; }
        Presentation ActivePresentation { get; }
        PpAlertLevel DisplayAlerts { get; set; }
    }

    [ComImport, Guid("e8480f1e-adef-54bf-acee-a069ab02f653"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Presentations
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Presentation Open(string FileName, Microsoft.Office.Core.MsoTriState ReadOnly = Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState Untitled = Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState WithWindow = Microsoft.Office.Core.MsoTriState.msoTrue);
    }

    [ComImport, Guid("bec1a173-5227-59c9-9a53-81120e4c9dc4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Presentation
    {
        Application Application { get; }
        object CustomDocumentProperties { get; }
        string FullName { get; }
        string Name { get; }
        Microsoft.Office.Core.MsoTriState Saved { get; set; }
        void Save();
        void Close();
        void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState EmbedTrueTypeFonts = Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPresentation = 1,
        ppSaveAsDefault = 11,
        ppSaveAsPDF = 32,
        ppSaveAsXPS = 33,
        ppSaveAsOpenXMLPresentation = 24,
        ppSaveAsOpenXMLPresentationMacroEnabled = 25,
        ppSaveAsOpenDocumentPresentation = 35,
    }

    public enum PpAlertLevel
    {
        ppAlertsNone = 1,
        ppAlertsAll = 2,
    }
}
