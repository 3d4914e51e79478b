/*
 * Declares the COM attachment collection. It can be enumerated through IEnumerable, and Add
 * attaches a new item and returns it as an Attachment interface.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Reflection.DefaultMemberAttribute("Item")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0006303C-0000-0000-C000-000000000046")]
    public interface Attachments : System.Collections.IEnumerable {

        /// <summary>
        /// Every parameter is marshaled as a VARIANT (UnmanagedType.Struct on object), so Source
        /// may be any value COM accepts. Type, Position and DisplayName are optional; when omitted
        /// from C#, they reach COM as the missing-argument marker rather than as null.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0x65)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Outlook.Attachment Add([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Source, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Position, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayName);
    }
}
