using Microsoft.Office.Tools.Ribbon;

namespace OBVATO.Office.AddIn.Outlook.Web
{
    /// <summary>
    /// The add-in's ribbons (Globals.Ribbons), made from the ribbon factory that Office hands to the
    /// add-in. The add-in's ribbon is the one CreateRibbonExtensibilityObject gives.
    /// </summary>
    internal sealed class ThisRibbonCollection
    {
        internal ThisRibbonCollection(RibbonFactory factory)
        {
            Factory = factory;
        }

        internal RibbonFactory Factory { get; private set; }
    }
}
