// Stand-in for the Visual Studio Tools for Office Outlook runtime (Microsoft.Office.Tools.Outlook) (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Tools.Outlook
{
    [ComImport, Guid("18d88589-1783-5e3c-b82a-7e4ac6585b27"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Factory : Microsoft.Office.Tools.Factory
    {
    }

    [ComImport, Guid("9b36cc7a-bdb4-5d50-a870-175fc6fed378"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFormRegion
    {
    }

    /// <summary>The form regions of the add-in, read-only.</summary>
    public abstract class FormRegionCollectionBase : System.Collections.ObjectModel.ReadOnlyCollection<IFormRegion>
    {
        protected FormRegionCollectionBase(System.Collections.Generic.IList<IFormRegion> list) : base(list)
        {
        }
    }
}
