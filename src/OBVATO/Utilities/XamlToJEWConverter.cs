/*
 * Converts a XAML FlowDocument string into plain text carrying short inline tags: <b>, <i> and <u>
 * for emphasis, <ar>, <ac>, <al> and <aj> for alignment, and a line break per Paragraph. The
 * reader is walked recursively, with WriteElementContent reading children up to the matching end
 * tag and WriteElement or AddComplexProperty descending into each child element. Pending tags
 * build up in two shared StringBuilders, opening tags in prefixe and closing tags in reverse in
 * suffixe; each text node is written wrapped by them and both are then cleared. Passing a null
 * writer and null builders puts a subtree in skip mode, where it is read but not output.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace OBVATO.Utilities
{
    public static class XamlToJEWConverter
    {
        public static string ConvertXamlToJEW(string xamlString)
        {
            var reader = new XmlTextReader(new StringReader(xamlString));
            // No resolver, so DTDs or external entities referenced by the input are not fetched.
            reader.XmlResolver = null;
            var result = new StringBuilder(100);
            var writer = new StringWriter(result);
            // A root element other than FlowDocument yields an empty string.
            if (!WriteFlowDocument(reader, writer))
            {
                return "";
            }

            var resultString = result.ToString();
            // Character 160 is the non-breaking space; it becomes an ordinary space.
            resultString = resultString.Replace(System.Convert.ToChar(160), ' ');

            // A first Paragraph puts a line break before its text; a leading one is cut by
            // dropping two characters.
            return resultString.StartsWith(System.Environment.NewLine) ? resultString.Substring(2) : resultString;
        }

        private static bool WriteFlowDocument(XmlTextReader xamlReader, TextWriter htmlWriter)
        {
            // Read XmlToken (ignoring comments and processing instructions)
            // and verify that the root element is FlowDocument.
            if (!ReadNextToken(xamlReader))
            {
                return false;
            }

            if (xamlReader.NodeType != XmlNodeType.Element || xamlReader.Name != "FlowDocument")
            {
                return false;
            }

            var prefixe = new StringBuilder();
            var suffixe = new StringBuilder();

            // Decompose FlowDocument element content
            // into separate document blocks (Paragraphs, Lists, Tables, etc.)
            // and output them as HTML
            WriteElementContent(xamlReader, htmlWriter, prefixe, suffixe);

            // Line breaks still pending in prefixe, from trailing Paragraphs that no text
            // consumed, are written out. StringBuilder.Replace mutates prefixe in place, but the
            // left operand is read first: prefixe \r\n\r\n has length 4, then 0 after Replace, so
            // (4 - 0) / 2 gives 2 breaks with a two-character NewLine.
            var lineEnding = (prefixe.Length - prefixe.Replace(System.Environment.NewLine, "").Length) / System.Environment.NewLine.Length;
            for (var index = 0; index < lineEnding; index++)
            {
                htmlWriter.Write(System.Environment.NewLine);
            }

            return true;
        }

        private static void WriteFormattingProperties(XmlTextReader xamlReader, TextWriter htmlWriter, StringBuilder prefixe, StringBuilder suffixe)
        {
            if (!xamlReader.HasAttributes)
            {
                return;
            }

            // FontStyle or FontWeight with any value other than Normal, such as Oblique or
            // SemiBold, maps to i or b; unknown alignment values and all other attributes add
            // nothing.
            while (xamlReader.MoveToNextAttribute())
            {
                string cssStyle = null;
                switch (xamlReader.Name)
                {
                    case "FontStyle":
                        cssStyle = xamlReader.Value != "Normal" ? "i" : null;
                        break;
                    case "FontWeight":
                        cssStyle = xamlReader.Value != "Normal" ? "b" : null;
                        break;
                    case "TextAlignment":
                        if (xamlReader.Value == "Right")
                        {
                            cssStyle = "ar";
                        }
                        else if (xamlReader.Value == "Center")
                        {
                            cssStyle = "ac";
                        }
                        else if (xamlReader.Value == "Left")
                        {
                            cssStyle = "al";
                        }
                        else if (xamlReader.Value == "Justify")
                        {
                            cssStyle = "aj";
                        }

                        break;
                    case "Background":
                        break;
                    case "FontFamily":
                        break;
                    case "TextEffects":
                        break;
                    case "Emphasis":
                        break;
                    case "StandardLigatures":
                        break;
                    case "Variants":
                        break;
                    case "Capitals":
                        break;
                    case "Fraction":
                        break;
                }

                if (cssStyle != null && prefixe != null && suffixe != null)
                {
                    prefixe.Append("<" + cssStyle + ">");
                    // Closing tags go to the front so they nest in reverse: FontStyle then
                    // FontWeight gives prefixe <i><b> and suffixe </b></i>.
                    suffixe.Insert(0, "</" + cssStyle + ">");
                }
            }

            // Returns the reader from the last attribute to the element node, so IsEmptyElement
            // and the next Read continue from the element.
            xamlReader.MoveToElement();
        }

        private static void WriteElementContent(XmlTextReader xamlReader, TextWriter htmlWriter, StringBuilder prefixe, StringBuilder suffixe)
        {
            // If it is an empty XML element, we have nothing to do.
            if (xamlReader.IsEmptyElement)
            {
                // An empty element has no text to carry its tags, so its attributes are still
                // consumed but the tags are dropped and only line breaks in prefixe survive; for
                // example, an empty Paragraph with prefixe \r\n<b> leaves \r\n for the next text.
                WriteFormattingProperties(xamlReader, htmlWriter, prefixe, suffixe);

                if (prefixe != null && prefixe.Length > 0)
                {
                    var lineEnding = (prefixe.Length - prefixe.Replace(System.Environment.NewLine, "").Length) / System.Environment.NewLine.Length;

                    ClearTag(prefixe, suffixe);

                    for (var index = 0; index < lineEnding; index++)
                    {
                        prefixe.Append(System.Environment.NewLine);
                    }
                }

                return;
            }

            
            // Now, read the following content of the element.
            while (ReadNextToken(xamlReader) && xamlReader.NodeType != XmlNodeType.EndElement)
            {
                // The loop stops at this element's own end tag, since nested end tags are consumed
                // by the recursive calls, or when input runs out.
                switch (xamlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // A dotted name is a property element such as Run.TextDecorations, not
                        // content.
                        if (xamlReader.Name.Contains("."))
                        {
                            AddComplexProperty(xamlReader, prefixe, suffixe);
                        }
                        else
                        {
                            WriteElement(xamlReader, htmlWriter, prefixe, suffixe);
                        }
                        
                        break;

                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.SignificantWhitespace:
                        // Text strings are written directly into resulting html stream.
                        if (htmlWriter != null)
                        {
                            // Accumulated tags wrap only this one text node and are then cleared,
                            // so a later text node inside the same Bold gets only tags added after
                            // this point.
                            if (prefixe.Length > 0)
                            {
                                htmlWriter.Write(prefixe.ToString());
                            }

                            htmlWriter.Write(xamlReader.Value);

                            if (suffixe.Length > 0)
                            {
                                htmlWriter.Write(suffixe.ToString());
                            }

                            ClearTag(prefixe, suffixe);
                        }

                        break;

                    case XmlNodeType.Comment:
                        // Ignore comments silently.
                        break;
                }
            }
        }

        private static void AddComplexProperty(XmlTextReader xamlReader, StringBuilder prefixe, StringBuilder suffixe)
        {
            // Any TextDecorations property element, whatever decoration it lists, underlines the
            // following text; the decoration objects inside are read in skip mode.
            if (prefixe != null && xamlReader.Name.EndsWith(".TextDecorations"))
            {
                prefixe.Append("<u>");
                suffixe.Insert(0, "</u>");
            }

            WriteElementContent(xamlReader, null, null, null);
        }

        private static void WriteElement(XmlTextReader xamlReader, TextWriter htmlWriter, StringBuilder prefixe, StringBuilder suffixe)
        {
            // If htmlWriter is null, do not process at all.
            if (htmlWriter == null)
            {
                // Skip mode propagates: the whole subtree is read with null builders so nothing
                // from it is written.
                WriteElementContent(xamlReader, null, null, null);
                return;
            }

            // Recognize element and its mapping to html
            string htmlElementName;

            // Run and Span pass through with only their own attributes; Bold and Italic add tags;
            // Paragraph adds a pending line break; tables, lists, sections, UI containers and
            // unknown elements map to null, so all text inside them is dropped.
            switch (xamlReader.Name)
            {
                case "Run":
                case "Span":
                    htmlElementName = ("");
                    break;

                case "Bold":
                    htmlElementName = ("b");
                    prefixe.Append("<b>");
                    suffixe.Insert(0, "</b>");
                    break;

                case "Italic":
                    htmlElementName = ("i");
                    prefixe.Append("<i>");
                    suffixe.Insert(0, "</i>");
                    break;

                case "Paragraph":
                    htmlElementName = "";
                    prefixe.Append(System.Environment.NewLine);
                    break;

                case "InlineUIContainer":
                case "BlockUIContainer":
                case "Section":
                case "Table":
                case "TableColumn":
                case "TableRowGroup":
                case "TableRow":
                case "TableCell":
                case "List":
                case "ListItem":
                default:
                    htmlElementName = null;
                    break;
            }

            // If htmlWriter is not null and htmlElementName is needed output,
            // then write formatting properties and the element contect as its nested content
            if (htmlWriter != null && htmlElementName != null)
            {
                // Attributes must be read while the reader is on the start tag, before
                // WriteElementContent advances into the children.
                WriteFormattingProperties(xamlReader, htmlWriter, prefixe, suffixe);
                WriteElementContent(xamlReader, htmlWriter, prefixe, suffixe);
            }
            else
            {
                // Skip formatting properties and element tag, and 
                // go directly to its content
                WriteElementContent(xamlReader, null, null, null);
            }
        }

        /// <summary>
        /// Returns true at the next content node, end tag or comment, passing over declarations,
        /// entity ends and whitespace that xml:space does not preserve; other unlisted node types
        /// such as processing instructions are passed over too. False means the input is exhausted.
        /// </summary>
        private static bool ReadNextToken(XmlReader xamlReader)
        {
            while (xamlReader.Read())
            {
                switch (xamlReader.NodeType)
                {
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Text:
                    case XmlNodeType.Element:
                    case XmlNodeType.EndElement:
                    case XmlNodeType.None:
                    case XmlNodeType.SignificantWhitespace:
                        return true;
                    case XmlNodeType.Whitespace:
                        if (xamlReader.XmlSpace == XmlSpace.Preserve)
                        {
                            return true;
                        }

                        break;
                    case XmlNodeType.Comment:
                        return true;
                    case XmlNodeType.EndEntity:
                    case XmlNodeType.XmlDeclaration:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Both are emptied together only when both exist, which leaves the nulls of skip mode
        /// untouched.
        /// </summary>
        private static void ClearTag(StringBuilder prefixe, StringBuilder suffixe)
        {
            if (prefixe != null && suffixe != null)
            {
                prefixe.Remove(0, prefixe.Length);
                suffixe.Remove(0, suffixe.Length);
            }
        }
    }
}
