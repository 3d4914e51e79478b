/*
 * Declares the COM view of a report item: its creation time, a readable and writable subject,
 * SaveAs, and a property accessor.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System;
    
    
    /// <summary>
    /// Subject and SaveAs use DispIds 55 and 61521, the same numbers as on _MailItem. Code can
    /// therefore treat the two kinds alike for those members, while their interface GUIDs differ.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00063026-0000-0000-C000-000000000046")]
    public interface _ReportItem {

        /// <summary>
        /// CreationTime is a COM DATE converted to System.DateTime and has no setter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12295)]
        System.DateTime CreationTime {
            [System.Runtime.InteropServices.DispIdAttribute(12295)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Getter and setter both marshal the subject as a BSTR under one DispId.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(55)]
        string Subject {
            [System.Runtime.InteropServices.DispIdAttribute(55)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(55)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Path is a BSTR and Type an optional VARIANT. An OlSaveAsType value such as olTXT (0)
        /// crosses as that integer, and omitting Type sends the missing-argument marker.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61521)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SaveAs([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type);

        /// <summary>
        /// Added for the program's calls (stand-in member, see stubs/OBVATO/Office/Outlook.cs).
        /// </summary>
        Microsoft.Office.Interop.Outlook.PropertyAccessor PropertyAccessor { get; }
    }
}
