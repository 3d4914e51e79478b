// Stand-in for the shared Office types (Microsoft.Office.Core); the program declares IRibbonControl (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport, Guid("49f2f037-cc2b-54ae-80b4-6cb180353579"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    [ComImport, Guid("cad506a9-577b-5365-925f-488e8b4f1fd3"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2,
    }
}
