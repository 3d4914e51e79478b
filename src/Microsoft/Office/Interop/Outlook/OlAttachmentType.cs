/*
 * Attachment kinds with fixed values 1, 4, 5 and 6; they cross COM as plain integers, so the gaps
 * must stay.
 */
namespace Microsoft.Office.Interop.Outlook {
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlAttachmentType")]
    public enum OlAttachmentType {
        
        olByValue = 1,
        
        olByReference = 4,
        
        olEmbeddeditem = 5,
        
        olOLE = 6,
    }
}
