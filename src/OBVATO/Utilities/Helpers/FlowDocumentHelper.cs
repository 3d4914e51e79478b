using OBVATO.Utilities.Extensions;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace OBVATO.Utilities.Helpers
{
    public static class FlowDocumentHelper
    {
        /// <summary>
        /// These values are handed unchanged to TextFindEngine.Find, so the numbers must stay as
        /// listed.
        /// </summary>
        public enum FindFlags
        {
            // Summary:
            //     A string match that finds matches with identical case is performed. The String.Compare(System.String,System.String)
            //     method is used to perform the text string search.
            MatchCase = 1,
            //
            // Summary:
            //     A string match that does not check for exact case is performed.
            None = 0,
            //
            // Summary:
            //     Indicates that the search should proceed in reverse order.
            FindInReverse = 2,
            //
            // Summary:
            //     Searches for text strings that match the entire word.
            FindWholeWordsOnly = 4,
            //
            // Summary:
            //     Matches words that are spelled the same as the findText argument but contain
            //     different diacritics. For example, a search for the Arabic word "Alef + Hamza
            //     + Fatha" ("أ" without kashida) matches "Alef + Fatha" ("أ" with kashida) in the
            //     Arabic text. This flag is off by default.
            MatchAlefHamza = 32,
            //
            // Summary:
            //     Distinguishes between diacritical characters during a search operation. Off by
            //     default.
            MatchDiacritics = 8,
            //
            // Summary:
            //     Matches words that are spelled the same as findText argument but contain different
            //     Unicode kashida characters. This flag is off by default. For more information
            //     on the Unicode kashida character, see the Universal Multiple-Octet Coded Character
            //     Set (UCS) International Standard: ISO 10646.
            MatchKashida = 16,
        }

        /// <summary>
        /// Resolved once by reflection and then reused by every search.
        /// </summary>
        private static MethodInfo findMethod;

        public static FlowDocument Copy(FlowDocument src)
        {
            string content = GetXaml(src);
            return content.ToFlowDocument();
        }

        public static TextRange FindText(FlowDocument flow, string input, FindFlags flags = FindFlags.None)
        {
            return FindText(flow.ContentStart, flow.ContentEnd, input, flags);
        }

        public static TextRange FindText(TextPointer findContainerStartPosition, TextPointer findContainerEndPosition, string input, FindFlags flags = FindFlags.None)
        {
            TextRange range = null;
            // An empty or reversed range returns null without searching.
            if (findContainerStartPosition.CompareTo(findContainerEndPosition) < 0)
            {
                try
                {
                    if (findMethod == null)
                    {
                        // TextFindEngine is an internal WPF type, reached through the assembly
                        // that defines FrameworkElement.
                        findMethod = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.TextFindEngine").GetMethod("Find", BindingFlags.Static | BindingFlags.Public);
                    }
                    range = findMethod.Invoke(null,
                                                new object[] {   findContainerStartPosition,
                                                    findContainerEndPosition,
                                                    input,
                                                    flags,
                                                    System.Globalization.CultureInfo.CurrentCulture }) as TextRange;
                }
                catch (System.ApplicationException)
                {
                    range = null;
                }
            }
            return range;
        }

        /// <summary>
        /// Replaces only the first match, so it returns 0 or 1. A failed assignment is swallowed
        /// and returns 0.
        /// </summary>
        public static int ReplaceText(FlowDocument src, string texttofind, String replacewith)
        {
            Int32 result = 0;

            var textpointr = FindText(src, texttofind, FindFlags.None);
            if (textpointr != null)
            {
                try
                {
                    textpointr.Text = replacewith;
                    ++result;
                }
                catch { }
            }
            return result;
        }

        public static int ReplaceText(FlowDocument src, string texttofind, FlowDocument replacewith)
        {
            Int32 result = 0;

            var textpointr = FindText(src, texttofind, FindFlags.None);
            if (textpointr != null)
            {
                result += ReplaceText(textpointr, replacewith);
            }
            return result;
        }

        /// <summary>
        /// Copies replacewith's content into range through an in-memory XamlPackage, which keeps
        /// formatting. Returns 1 on success and 0 on any failure.
        /// </summary>
        public static int ReplaceText(TextRange range, FlowDocument replacewith)
        {
            Int32 result = 0;

            if (range != null)
            {
                try
                {
                    using (MemoryStream tempStream = new MemoryStream())
                    {
                        // The copied range ends one context position before ContentEnd rather than
                        // at ContentEnd.
                        TextRange copyRange = new TextRange(replacewith.ContentStart, replacewith.ContentEnd.GetNextContextPosition(LogicalDirection.Backward));
                        copyRange.Save(tempStream, DataFormats.XamlPackage);
                        // The stream must be rewound after Save, or Load would start reading at
                        // the end.
                        tempStream.Seek(0, SeekOrigin.Begin);
                        range.Load(tempStream, DataFormats.XamlPackage);
                    }
                    ++result;
                }
                catch { }
            }
            return result;
        }


        public static int ReplaceText(TextRange rangeDest, TextRange replacewith)
        {
            Int32 result = 0;

            try
            {
                using (MemoryStream tempStream = new MemoryStream())
                {
                    replacewith.Save(tempStream, DataFormats.XamlPackage);
                    tempStream.Seek(0, SeekOrigin.Begin);
                    rangeDest.Load(tempStream, DataFormats.XamlPackage);
                }
                ++result;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Copies r into a new, empty document.
        /// </summary>
        public static FlowDocument RangeToFlowDocument(TextRange r)
        {
            FlowDocument result = new FlowDocument();
            ReplaceText(new TextRange(result.ContentStart, result.ContentEnd), r);

            return result;
        }

        /// <summary>
        /// The plain text of the document.
        /// </summary>
        public static string ToText(FlowDocument flow)
        {
            return new TextRange(flow.ContentStart, flow.ContentEnd).Text;
        }

        public static string GetXaml(FlowDocument flow)
        {
            // XamlWriter escapes values that start with '{' as "{}{". This removes that escape
            // sequence everywhere in the output.
            return XamlWriter.Save(flow).Replace("{}{", "{");
        }
    }
}
