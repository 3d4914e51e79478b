/*
 * Delegate signature for ItemAdd handlers. The added item arrives as a late-bound IDispatch
 * object, so a handler must test and cast it itself.
 */
namespace Microsoft.Office.Interop.Outlook {
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemsEvents_ItemAddEventHandler")]
    public delegate void ItemsEvents_ItemAddEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object Item);
}
