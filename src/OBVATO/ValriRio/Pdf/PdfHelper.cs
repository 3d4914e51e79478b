using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// Merges PDF files into one (PDFsharp), with blank pages to start parts on the side they ask
    /// for and bookmarks to their first pages.
    /// </summary>
    public static class PdfHelper
    {
        /// <summary>
        /// The PDF library's setup, called before each document is made. The vendor's library took its
        /// licence key here; no key is made for it (README), and the stand-in library under stubs/ needs
        /// no other setup, so nothing is set.
        /// </summary>
        public static void EnsureInitialisation()
        {
        }

        /// <summary>
        /// A length in inches as PDF units (points, 72 to the inch).
        /// </summary>
        public static float InchToSize(double inches)
        {
            return (float)(inches * 72.0);
        }

        /// <summary>
        /// Merges the files in order into destination; the sources are deleted afterwards when
        /// deleteSources is set.
        /// </summary>
        public static void MergePdfs(string destination, bool deleteSources, params string[] sources)
        {
            MergePdfs(destination, deleteSources, sources.Select(x => (PdfMergePart)new PdfMergeFile(x, PdfMergeSide.Any)).ToArray());
        }

        /// <summary>
        /// Merges the parts in order into destination (replaced if it exists). Sources are deleted
        /// afterwards when deleteSources is set (never the destination itself).
        /// </summary>
        public static void MergePdfs(string destination, bool deleteSources, params PdfMergePart[] parts)
        {
            if (string.IsNullOrEmpty(destination)) throw new ArgumentNullException(nameof(destination));

            using (PdfDocument output = new PdfDocument())
            {
                Dictionary<string, PdfOutline> sections = new Dictionary<string, PdfOutline>(StringComparer.OrdinalIgnoreCase);
                foreach (PdfMergeFile part in parts.OfType<PdfMergeFile>())
                {
                    using (PdfDocument input = PdfReader.Open(part.FileName, PdfDocumentOpenMode.Import))
                    {
                        if (input.PageCount == 0) continue;

                        // Page n (from 1) is a right-hand page when n is odd.
                        int next = output.PageCount + 1;
                        if (((part.Side == PdfMergeSide.Right || part.Side == PdfMergeSide.FirstPage) && next % 2 == 0) || (part.Side == PdfMergeSide.Left && next % 2 == 1))
                        {
                            PdfPage blank = output.AddPage();
                            blank.Width = input.Pages[0].Width;
                            blank.Height = input.Pages[0].Height;
                        }

                        PdfPage first = null;
                        foreach (PdfPage page in input.Pages)
                        {
                            PdfPage added = output.AddPage(page);
                            if (first == null) first = added;
                        }

                        AddBookmark(output, sections, part, first);
                    }
                }

                if (File.Exists(destination)) File.Delete(destination);
                output.Save(destination);
            }

            if (deleteSources)
            {
                foreach (PdfMergeFile part in parts.OfType<PdfMergeFile>())
                {
                    if (!string.Equals(Path.GetFullPath(part.FileName), Path.GetFullPath(destination), StringComparison.OrdinalIgnoreCase) && File.Exists(part.FileName))
                        File.Delete(part.FileName);
                }
            }
        }

        private static void AddBookmark(PdfDocument output, Dictionary<string, PdfOutline> sections, PdfMergeFile part, PdfPage page)
        {
            if (string.IsNullOrEmpty(part.Bookmark) || page == null) return;

            int split = part.IsSection ? -1 : part.Bookmark.LastIndexOf('\\');
            PdfOutline parent;
            if (split > 0 && sections.TryGetValue(part.Bookmark.Substring(0, split), out parent))
            {
                parent.Outlines.Add(part.Bookmark.Substring(split + 1), page, false);
                return;
            }

            PdfOutline outline = output.Outlines.Add(part.Bookmark, page, true);
            if (part.IsSection) sections[part.Bookmark] = outline;
        }
    }
}
