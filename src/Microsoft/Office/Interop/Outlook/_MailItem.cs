/*
 * Declares the COM dispatch view of a mail item: attachments, categories, subject, save and send
 * state, received and sent times, and the folder for the sent copy, plus Close, Save, SaveAs and
 * Send. The interface keeps no state. Each attributed getter, setter or method is an InternalCall,
 * so the runtime turns every access into a call on the COM item. Saved, Sent, SentOn and
 * ReceivedTime have no setter, so assigning them does not compile.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00063034-0000-0000-C000-000000000046")]
    public interface _MailItem {

        /// <summary>
        /// Returns the item's Attachments collection as an interface pointer; Add and enumeration
        /// work through it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63509)]
        Microsoft.Office.Interop.Outlook.Attachments Attachments {
            [System.Runtime.InteropServices.DispIdAttribute(63509)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Getter and setter share DispId 36865, and the category string crosses as a BSTR in both
        /// directions.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(36865)]
        string Categories {
            [System.Runtime.InteropServices.DispIdAttribute(36865)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(36865)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Read-only flag; default COM marshaling carries bool as VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61603)]
        bool Saved {
            [System.Runtime.InteropServices.DispIdAttribute(61603)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// DispId 55 is the same one _ReportItem uses for Subject, so both interfaces dispatch
        /// their subjects through the same number.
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
        /// SaveMode is an OlInspectorClose value passed as its integer: olSave sends 0, olDiscard 1
        /// and olPromptForSave 2.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61475)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Close([System.Runtime.InteropServices.InAttribute()] Microsoft.Office.Interop.Outlook.OlInspectorClose SaveMode);
        
        /// <summary>
        /// Save takes no arguments and returns nothing, so any failure comes back only as an
        /// exception from the COM call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61512)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Save();
        
        /// <summary>
        /// Path crosses as a BSTR and Type as an optional VARIANT. Passing OlSaveAsType.olMSG sends
        /// the integer 3, while omitting Type sends the missing-argument marker and leaves the
        /// format to the COM side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61521)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SaveAs([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type);

        /// <summary>
        /// Readable and writable flag under DispId 3585; the setter takes an in-only bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3585)]
        bool DeleteAfterSubmit {
            [System.Runtime.InteropServices.DispIdAttribute(3585)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(3585)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }

        /// <summary>
        /// ReceivedTime and SentOn are COM DATE values that the default marshaler converts to
        /// System.DateTime; neither has a setter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3590)]
        System.DateTime ReceivedTime {
            [System.Runtime.InteropServices.DispIdAttribute(3590)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Getter and setter both pass the folder as a COM interface pointer, so a MAPIFolder
        /// obtained from elsewhere can be assigned directly.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(62465)]
        Microsoft.Office.Interop.Outlook.MAPIFolder SaveSentMessageFolder {
            [System.Runtime.InteropServices.DispIdAttribute(62465)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(62465)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// Sent is read-only and, like Saved, reaches managed code as a converted COM boolean.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(62466)]
        bool Sent {
            [System.Runtime.InteropServices.DispIdAttribute(62466)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        [System.Runtime.InteropServices.DispIdAttribute(57)]
        System.DateTime SentOn {
            [System.Runtime.InteropServices.DispIdAttribute(57)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Send takes no arguments. Properties such as DeleteAfterSubmit and SaveSentMessageFolder
        /// are therefore set on the item beforehand, since the call has no way to carry them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61557)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Send();

        /// <summary>
        /// Added for the program's calls (stand-in members, see stubs/OBVATO/Office/Outlook.cs).
        /// </summary>
        Microsoft.Office.Interop.Outlook.Application Application { get; }

        /// <summary>
        /// BodyFormat can be both read and set, and takes an OlBodyFormat value.
        /// </summary>
        Microsoft.Office.Interop.Outlook.OlBodyFormat BodyFormat { get; set; }

        /// <summary>
        /// Recipients is read-only, and the collection it returns is the way to reach the item's
        /// recipients.
        /// </summary>
        Microsoft.Office.Interop.Outlook.Recipients Recipients { get; }

        Microsoft.Office.Interop.Outlook.PropertyAccessor PropertyAccessor { get; }

        /// <summary>
        /// The sender address and its type are separate read-only strings, so code needing both
        /// makes two reads.
        /// </summary>
        string SenderEmailAddress { get; }

        string SenderEmailType { get; }
    }
}
