namespace OBVATO.Office.AddIn.Outlook.Web
{
    /// <summary>
    /// The fields behind Globals' add-in and ribbons.
    /// </summary>
    internal sealed partial class Globals
    {
        private static ThisAddIn _ThisAddIn;

        private static ThisRibbonCollection _ThisRibbonCollection;
    }
}
