/*
 * Declares a COM view of a ribbon control with two read-only properties: Id as a string and
 * Context as a late-bound object, each fetched by a dispatch call.
 */
namespace Microsoft.Office.Core {
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000C0395-0000-0000-C000-000000000046")]
    public interface IRibbonControl {

        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string Id {
            // The getter carries the same DispId as its property, and the runtime supplies its
            // body (InternalCall), converting the returned BSTR to a managed string.
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        object Context {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
    }
}
