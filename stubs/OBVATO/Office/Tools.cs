// Stand-in for the Visual Studio Tools for Office runtime (Microsoft.Office.Tools); the program declares Factory and CustomTaskPaneCollection (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Tools
{
    [ComImport, Guid("86a6a184-5c6f-522b-bc89-aec3b24941b1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHostItemProvider
    {
    }

    [ComImport, Guid("5e41d625-402c-5cde-a3dd-da8b401c509d"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface CustomTaskPane
    {
        bool Visible { get; }
    }
}
