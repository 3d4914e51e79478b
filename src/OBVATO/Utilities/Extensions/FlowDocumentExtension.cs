using System.Windows.Documents;
using System.Windows.Markup;

namespace OBVATO.Utilities.Extensions
{
    public static class FlowDocumentExtension
    {
        /// <summary>
        /// A FlowDocument from its XAML (as FlowDocumentHelper.GetXaml writes it); a text that
        /// isn't XAML becomes one paragraph.
        /// </summary>
        public static FlowDocument ToFlowDocument(this string value)
        {
            if (!string.IsNullOrWhiteSpace(value) && value.TrimStart().StartsWith("<"))
            {
                FlowDocument document = XamlReader.Parse(value) as FlowDocument;
                if (document != null)
                {
                    return document;
                }
            }
            FlowDocument flow = new FlowDocument();
            if (!string.IsNullOrEmpty(value))
            {
                flow.Blocks.Add(new Paragraph(new Run(value)));
            }
            return flow;
        }

        /// <summary>
        /// The XAML of the document (FlowDocumentHelper.GetXaml), the text ToFlowDocument reads back.
        /// </summary>
        public static string GetXaml(this FlowDocument flow)
        {
            return OBVATO.Utilities.Helpers.FlowDocumentHelper.GetXaml(flow);
        }
    }
}
