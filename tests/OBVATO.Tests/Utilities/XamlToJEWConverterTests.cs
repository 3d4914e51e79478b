/*
 * Checks that XamlToJEWConverter wraps a Bold element's text in <b> tags while a run set to normal
 * weight stays plain. Only the end of the output is compared.
 */
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class XamlToJEWConverterTests
    {
        [Fact]
        public void BoldElementIsTaggedAndNormalWeightIsNot()
        {
            string xaml = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">"
                + "<Paragraph>To:</Paragraph>"
                + "<Paragraph><Run FontWeight=\"Normal\" FontStyle=\"Normal\">Dear </Run><Bold>client</Bold></Paragraph>"
                + "</FlowDocument>";

            Assert.EndsWith("Dear <b>client</b>", XamlToJEWConverter.ConvertXamlToJEW(xaml));
        }
    }
}
