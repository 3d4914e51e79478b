/*
 * Test helpers for reports and PDFs. RowReport hands fixed rows to a report generator as if they
 * had been loaded. PdfPages reads a PDF back into the text each page shows and each page's size.
 * Texts walks the content of every page through Collect, which keeps only the strings given to
 * text-showing operators.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace OBVATO.Tests.Support
{
    internal enum Row { Name, Note, Type }

    /// <summary>The rows of a report, as a loaded report hands them to the generator.</summary>
    internal class RowReport : List<BaseReportItem>, IBaseReport
    {
        /// <summary>
        /// Each row is an array of strings. Its first item becomes the Name value; its second, when
        /// present, becomes the Note value, and otherwise Note is an empty string. An empty row
        /// array throws on row[0].
        /// </summary>
        public RowReport(Context context, params string[][] rows)
        {
            foreach (var row in rows)
            {
                var values = new JCAttributeCollection();
                values[Row.Name] = row[0];
                values[Row.Note] = row.Length > 1 ? row[1] : "";
                Add(new BaseReportItem(values, context));
            }
        }

        /// <summary>
        /// The rows are already held from the constructor, so Load reports success and ignores its
        /// criteria, offset and limit.
        /// </summary>
        public Status Load(ICriteria criteria = null, int offset = 0, int limit = 0)
        {
            return Status.Success;
        }
    }

    internal static class PdfPages
    {
        /// <summary>The text shown on each page, one string a page, the non-empty shown strings joined by '|'.</summary>
        public static List<string> Texts(string pdf, out List<double[]> sizes)
        {
            var texts = new List<string>();
            sizes = new List<double[]>();
            // Import mode opens the file for reading its pages, and the using block closes it
            // before the lists are returned.
            using (var doc = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
            {
                foreach (PdfSharp.Pdf.PdfPage page in doc.Pages)
                {
                    var shown = new List<string>();
                    Collect(ContentReader.ReadContent(page), shown);
                    // Empty strings are dropped before the join, so a page that shows no text
                    // gives an empty string.
                    texts.Add(string.Join("|", shown.Where(x => x.Length > 0)));
                    // Sizes are in points, width first and then height, one pair per page in page
                    // order.
                    sizes.Add(new[] { page.Width.Point, page.Height.Point });
                }
            }
            return texts;
        }

        /// <summary>
        /// Recurses through nested sequences and, for Tj and TJ, into their operands. A TJ operand
        /// is an array that mixes strings with spacing numbers, so only its strings are kept.
        /// </summary>
        private static void Collect(CObject content, List<string> shown)
        {
            if (content is CSequence sequence)
            {
                foreach (var item in sequence)
                    Collect(item, shown);
            }
            else if (content is COperator op && (op.OpCode.Name == "Tj" || op.OpCode.Name == "TJ"))
            {
                Collect(op.Operands, shown);
            }
            else if (content is CString text)
            {
                shown.Add(text.Value);
            }
        }
    }
}
