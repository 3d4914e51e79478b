// Stand-in for the Visual Studio Tools for Office ribbon (Microsoft.Office.Tools.Ribbon) (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Tools.Ribbon
{
    [ComImport, Guid("3615cc42-331d-522c-97d9-805aa401d9e5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface RibbonFactory
    {
    }
}
