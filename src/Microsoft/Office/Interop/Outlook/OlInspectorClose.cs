/*
 * Close modes for an item, numbered 0 to 2; Close passes the chosen value to COM as an integer.
 */
namespace Microsoft.Office.Interop.Outlook {
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlInspectorClose")]
    public enum OlInspectorClose {
        
        olSave = 0,
        
        olDiscard = 1,
        
        olPromptForSave = 2,
    }
}
