using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OBVATO.Office.Addin;
using OBVATO.Office.AddIn.Excel.Web;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// The web add-ins' tab (WebRibbon, OBVATO.Office.Addin): Office asks for the markup of a window kind, also the Outlook
    /// explorer that the desktop ribbon leaves without a tab, and calls by name the callbacks that it names on
    /// the ribbon that the add-in's ThisAddIn hands it (Excel: WebExcelRibbon; PowerPoint, Outlook: WebRibbon).
    /// </summary>
    public class WebRibbonTests
    {
        [Theory]
        [InlineData(typeof(WebExcelRibbon), "Microsoft.Excel.Workbook")]
        [InlineData(typeof(WebRibbon), "Microsoft.PowerPoint.Presentation")]
        [InlineData(typeof(WebRibbon), "Microsoft.Outlook.Explorer")]
        public void TheWebTabOfAWindowKindNamesOnlyCallbacksOfItsRibbon(Type ribbonType, string ribbonId)
        {
            IRibbonExtensibility ribbon = (IRibbonExtensibility)Activator.CreateInstance(ribbonType);

            XDocument markup = XDocument.Parse(ribbon.GetCustomUI(ribbonId));

            string[] callbacks = markup.Descendants().SelectMany(x => x.Attributes())
                .Where(x => x.Name.LocalName.StartsWith("on") || x.Name.LocalName.StartsWith("get"))
                .Select(x => x.Value).Distinct().ToArray();
            Assert.Contains("Ribbon_Load", callbacks);
            Assert.All(callbacks, x => Assert.NotNull(ribbonType.GetMethod(x)));
        }
    }
}
