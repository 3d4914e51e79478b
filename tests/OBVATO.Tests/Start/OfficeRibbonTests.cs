using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OBVATO.Office.Addin;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// Office, the add-ins' host, asks the ribbon for the markup of a window kind, draws the tab from it and
    /// then calls, by name, the callbacks that the markup names: a name that the ribbon class lacks breaks
    /// that control (Ribbon's own comment: renaming a public callback breaks the XML reference).
    /// </summary>
    public class OfficeRibbonTests
    {
        [Theory]
        [InlineData(typeof(Ribbon), "Microsoft.Word.Document")]
        [InlineData(typeof(Ribbon), "Microsoft.Excel.Workbook")]
        [InlineData(typeof(Ribbon), "Microsoft.Outlook.Mail.Read")]
        public void TheTabOfAWindowKindNamesOnlyCallbacksOfItsRibbon(Type ribbonType, string ribbonId)
        {
            IRibbonExtensibility ribbon = (IRibbonExtensibility)Activator.CreateInstance(ribbonType);

            XDocument markup = XDocument.Parse(ribbon.GetCustomUI(ribbonId));

            string[] callbacks = markup.Descendants().SelectMany(x => x.Attributes())
                .Where(x => x.Name.LocalName.StartsWith("on") || x.Name.LocalName.StartsWith("get"))
                .Select(x => x.Value).Distinct().ToArray();
            Assert.Contains("Ribbon_Load", callbacks);
            Assert.All(callbacks, x => Assert.NotNull(ribbonType.GetMethod(x)));
        }

        [Fact]
        public void AWindowKindWithoutATabGetsNoMarkup()
        {
            Assert.Equal(string.Empty, new Ribbon().GetCustomUI("Microsoft.Outlook.Explorer"));
        }
    }
}
