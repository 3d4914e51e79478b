namespace OBVATO.Office.AddIn.Excel.Web
{
    /// <summary>
    /// The add-in as the document management reaches it (Globals.ThisAddIn.Application).
    /// </summary>
    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
