/*
 * Compares the exact HTML made from a flow-document XAML string. Paragraph alignment and run
 * weight and colour become inline CSS, and the ARGB colour loses its alpha byte and is written in
 * lowercase. LineBreak becomes <br />, Bold becomes <b>, and escaped text stays escaped.
 */
using OBVATO.Core.UI;
using Xunit;

namespace OBVATO.Tests.UI
{
    public class XamlToHtmlConverterTests
    {
        // A generated document sent by mail: its flow-document XAML becomes the HTML body.
        [Fact]
        public void FlowDocumentBecomesHtmlWithItsFormattingAndEncodedText()
        {
            string xaml = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">"
                + "<Paragraph TextAlignment=\"Center\"><Run FontWeight=\"Bold\" Foreground=\"#FFFF0000\">Dossier &lt;123&gt;</Run><LineBreak /><Bold>Total</Bold></Paragraph>"
                + "</FlowDocument>";

            string html = XamlToHtmlConverter.ConvertXamlToHtml(xaml);

            Assert.Equal("<html><body><div><p style=\"text-align:center;\"><span style=\"font-weight:bold;color:#ff0000;\">Dossier &lt;123&gt;</span><br /><b>Total</b></p></div></body></html>", html);
            // Input that is not XAML is treated as plain text: & is encoded and the newline
            // becomes <br />, with no div around it.
            Assert.Equal("<html><body>a &amp; b<br />c</body></html>", XamlToHtmlConverter.ConvertXamlToHtml("a & b\nc"));
        }
    }
}
