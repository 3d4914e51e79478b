/*
 * Output formats numbered 0 to 10 for the optional Type argument of SaveAs; a value such as olMSG
 * (3) reaches COM boxed as an integer.
 */
namespace Microsoft.Office.Interop.Outlook {
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlSaveAsType")]
    public enum OlSaveAsType {
        
        olTXT = 0,
        
        olRTF = 1,
        
        olTemplate = 2,
        
        olMSG = 3,
        
        olDoc = 4,
        
        olHTML = 5,
        
        olVCard = 6,
        
        olVCal = 7,
        
        olICal = 8,
        
        olMSGUnicode = 9,
        
        olMHTML = 10,
    }
}
