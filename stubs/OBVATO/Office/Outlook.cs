// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook); the program declares _MailItem, _ReportItem, MAPIFolder, Attachment(s) and a few enums (Microsoft Office, not served): Office is the host program and is not rebuilt.
// These are declarations of the COM objects that the host hands to the program, with only the members that
// the program calls; their GUIDs are the stand-in's own. Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport, Guid("779c9b37-0c18-5074-93cd-e66f8700f9ca"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application
    {
        object CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        NameSpace Session { get; }
    }

    /// <summary>
    /// NameSpace holds only CreateRecipient here; Outlook's NameSpace also offers default folders,
    /// stores and the current user, none of them reachable through this declaration.
    /// </summary>
    [ComImport, Guid("c205bba3-aaea-5715-af33-38f6fdd3918d"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface NameSpace
    {
        Recipient CreateRecipient(string RecipientName);
    }

    [ComImport, Guid("fb9c8c21-858d-5a3b-82db-feea554c838e"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MailItem : _MailItem
    {
        string HTMLBody { get; set; }
        string Body { get; set; }
        Inspector GetInspector { get; }
        void Display([Optional] ref object Modal);
        void Send();
    }

    [ComImport, Guid("78bf514e-1959-53d0-b921-9a879a438078"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ReportItem : _ReportItem
    {
    }

    [ComImport, Guid("0c1b3b58-aff8-51c7-bf2f-d3175aa9dc9d"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Explorer
    {
        Selection Selection { get; }
        void Activate();
    }

    [ComImport, Guid("55c66335-1b2b-5518-9afb-49b5a7568f60"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Inspector
    {
        object CurrentItem { get; }
        void Activate();
    }

    [ComImport, Guid("a4b608da-b42a-5df9-8c68-38768b2b00f1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Selection
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        object this[object Index] { get; }
    }

    [ComImport, Guid("ea57e285-499a-5add-a868-31c1aed46396"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Items
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        object Find(string Filter);
        object FindNext();
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    [ComImport, Guid("9b0f0040-dbad-55e6-8821-a15aa147ceca"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Folders
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        MAPIFolder this[object Index] { get; }
    }

    [ComImport, Guid("ba80c6f9-c7d6-5ed3-899c-7ab1e668981a"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Recipients
    {
        IEnumerator GetEnumerator();
        int Count { get; }
        Recipient Add(string Name);
        bool ResolveAll();
    }

    [ComImport, Guid("7f96a9b6-17f2-5208-971f-33e46fde9678"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Recipient
    {
        AddressEntry AddressEntry { get; }
        PropertyAccessor PropertyAccessor { get; }
        int Type { get; set; }
        string Address { get; }
        string Name { get; }
        bool Resolve();
    }

    [ComImport, Guid("456f0cc1-cd72-54be-9532-889a6d34ee4c"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface AddressEntry
    {
        ExchangeUser GetExchangeUser();
        string Address { get; }
    }

    [ComImport, Guid("edef47fb-0eb3-53c6-b0ff-2bd3ca430d91"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    [ComImport, Guid("dd2f8513-2bb5-584b-9365-a0d554237eeb"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        void DeleteProperty(string SchemaName);
    }

    public enum OlMailRecipientType
    {
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3,
    }

    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3,
    }

    /// <summary>
    /// Only olMailItem is declared, so this enum cannot ask CreateItem for any other kind of item;
    /// Outlook's OlItemType also covers appointments, contacts, tasks, notes and more.
    /// </summary>
    public enum OlItemType
    {
        olMailItem = 0,
    }
}
