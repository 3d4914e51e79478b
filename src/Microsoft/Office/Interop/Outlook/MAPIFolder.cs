/*
 * Declares the COM view of a mail folder: its subfolders, its item collection and its path string.
 * Each is read by a dispatch getter that has no setter.
 */
namespace Microsoft.Office.Interop.Outlook {
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00063006-0000-0000-C000-000000000046")]
    public interface MAPIFolder {

        /// <summary>
        /// Folders returns an interface pointer (UnmanagedType.Interface), so walking down a folder
        /// tree costs one COM call for each level read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0x2103)]
        Microsoft.Office.Interop.Outlook.Folders Folders {
            [System.Runtime.InteropServices.DispIdAttribute(0x2103)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Each read of Items is a new COM call returning the folder's item collection as an
        /// interface pointer; keep the result if it is needed more than once.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0x3100)]
        Microsoft.Office.Interop.Outlook.Items Items {
            [System.Runtime.InteropServices.DispIdAttribute(0x3100)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// FolderPath is a BSTR converted to a managed string and is read-only here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(64120)]
        string FolderPath {
            [System.Runtime.InteropServices.DispIdAttribute(64120)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }
}
