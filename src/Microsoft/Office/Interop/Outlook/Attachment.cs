/*
 * Declares the COM view of a mail attachment. Its file name and size are read through dispatch
 * getters, SaveAsFile hands a path to the COM object, and PropertyAccessor is reached through the
 * same object.
 */
namespace Microsoft.Office.Interop.Outlook {
    /// <summary>
    /// ComImport with TypeIdentifier makes this interface equivalent to any other declaration
    /// carrying the same GUID, so it has no implementation in managed code.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00063007-0000-0000-C000-000000000046")]
    public interface Attachment {

        [System.Runtime.InteropServices.DispIdAttribute(14084)]
        string FileName {
            [System.Runtime.InteropServices.DispIdAttribute(14084)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Path crosses as a BSTR, and there is no return value, so a failing COM call shows up
        /// only as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(104)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SaveAsFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

        [System.Runtime.InteropServices.DispIdAttribute(64489)]
        int Size {
            [System.Runtime.InteropServices.DispIdAttribute(64489)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Added for the program's calls (stand-in member, see stubs/OBVATO/Office/Outlook.cs).
        /// </summary>
        Microsoft.Office.Interop.Outlook.PropertyAccessor PropertyAccessor { get; }
    }
}
