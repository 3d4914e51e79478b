using System;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Turns the XAML of a flow document (as FlowDocumentHelper.GetXaml writes it: Section,
	/// Paragraph, Run, Span, Bold, Italic, Underline, Hyperlink, LineBreak, List, Table) into HTML
	/// for a mail body. The text is HTML-encoded; the font weight, style, size, family and colour
	/// of an element become its inline style. Elements not known keep their content.
	/// </summary>
	public static class XamlToHtmlConverter
	{
		public static string ConvertXamlToHtml(string xaml)
		{
			if (string.IsNullOrWhiteSpace(xaml))
				return string.Empty;

			XElement root;
			try
			{
				root = XElement.Parse(xaml, LoadOptions.PreserveWhitespace);
			}
			catch (XmlException)
			{
				// Not XAML: plain text, kept with its line breaks.
				return "<html><body>" + WebUtility.HtmlEncode(xaml).Replace("\r\n", "\n").Replace("\n", "<br />") + "</body></html>";
			}

			var html = new StringBuilder("<html><body>");
			WriteElement(root, html);
			html.Append("</body></html>");
			return html.ToString();
		}

		private static void WriteChildren(XElement element, StringBuilder html)
		{
			foreach (XNode node in element.Nodes())
			{
				if (node is XText)
					html.Append(WebUtility.HtmlEncode(((XText)node).Value));
				else if (node is XElement)
					WriteElement((XElement)node, html);
			}
		}

		private static void WriteElement(XElement element, StringBuilder html)
		{
			string name = element.Name.LocalName;
			// Property elements (Table.Columns, Paragraph.TextDecorations...) carry no text.
			if (name.Contains("."))
				return;

			string tag = GetTag(element);
			if (tag == "br")
			{
				html.Append("<br />");
				return;
			}
			if (tag != null)
			{
				html.Append('<').Append(tag);
				if (tag == "a" && element.Attribute("NavigateUri") != null)
					html.Append(" href=\"").Append(WebUtility.HtmlEncode((string)element.Attribute("NavigateUri"))).Append('"');
				string style = GetStyle(element);
				if (style.Length > 0)
					html.Append(" style=\"").Append(style).Append('"');
				html.Append('>');
			}

			XAttribute text = element.Attribute("Text");
			if (text != null && name == "Run")
				html.Append(WebUtility.HtmlEncode(text.Value));
			WriteChildren(element, html);

			if (tag != null)
				html.Append("</").Append(tag).Append('>');
		}

		private static string GetTag(XElement element)
		{
			switch (element.Name.LocalName)
			{
				case "FlowDocument":
				case "Section":
					return "div";
				case "Paragraph":
					return "p";
				case "Run":
				case "Span":
					return "span";
				case "Bold":
					return "b";
				case "Italic":
					return "i";
				case "Underline":
					return "u";
				case "Hyperlink":
					return "a";
				case "LineBreak":
					return "br";
				case "List":
					return "Decimal".Equals((string)element.Attribute("MarkerStyle"), StringComparison.OrdinalIgnoreCase) ? "ol" : "ul";
				case "ListItem":
					return "li";
				case "Table":
					return "table";
				case "TableRowGroup":
					return "tbody";
				case "TableRow":
					return "tr";
				case "TableCell":
					return "td";
				default:
					return null;
			}
		}

		private static string GetStyle(XElement element)
		{
			var style = new StringBuilder();
			AddStyle(style, "font-weight", (string)element.Attribute("FontWeight"));
			AddStyle(style, "font-style", (string)element.Attribute("FontStyle"));
			AddStyle(style, "font-family", (string)element.Attribute("FontFamily"));
			string size = (string)element.Attribute("FontSize");
			if (!string.IsNullOrEmpty(size))
				AddStyle(style, "font-size", size.EndsWith("px") || size.EndsWith("pt") ? size : size + "px");
			AddStyle(style, "color", ToCssColor((string)element.Attribute("Foreground")));
			AddStyle(style, "background-color", ToCssColor((string)element.Attribute("Background")));
			AddStyle(style, "text-align", (string)element.Attribute("TextAlignment"));
			string decorations = (string)element.Attribute("TextDecorations");
			if (!string.IsNullOrEmpty(decorations) && decorations.IndexOf("Underline", StringComparison.OrdinalIgnoreCase) >= 0)
				AddStyle(style, "text-decoration", "underline");
			return style.ToString();
		}

		private static void AddStyle(StringBuilder style, string property, string value)
		{
			if (string.IsNullOrEmpty(value))
				return;
			style.Append(property).Append(':').Append(WebUtility.HtmlEncode(value.ToLowerInvariant())).Append(';');
		}

		/// <summary>
		/// A XAML colour (#AARRGGBB, #RRGGBB or a name) as CSS; the alpha channel is dropped.
		/// </summary>
		private static string ToCssColor(string color)
		{
			if (string.IsNullOrEmpty(color))
				return null;
			if (color.StartsWith("#") && color.Length == 9)
				return "#" + color.Substring(3);
			return color;
		}
	}
}
