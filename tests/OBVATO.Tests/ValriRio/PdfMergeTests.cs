/*
 * Merges temporary PDFs made with PdfSharp through PdfHelper.MergePdfs, then reopens the result to
 * count its pages and read its bookmarks. One call form takes PdfMergeFile entries that carry a
 * side and a bookmark path, and the other takes plain file paths. The boolean passed after the
 * output path decides whether the source files are deleted after merging.
 */
using System.IO;
using OBVATO.ValriRio.Pdf;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// A minute book is assembled from section pages and documents, each section on a right-hand
    /// page, with bookmarks.
    /// </summary>
    public class PdfMergeTests
    {
        private static string MakePdf(int pages)
        {
            // A random name in the temp folder lets tests run side by side. The file is removed
            // either by the merge or by the test.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            using (var doc = new PdfDocument())
            {
                for (int i = 0; i < pages; i++) doc.AddPage();
                doc.Save(file);
            }
            return file;
        }

        [Fact]
        public void SectionsStartOnRightPagesUnderTheirBookmarks()
        {
            string section1 = MakePdf(1), doc1 = MakePdf(2), section2 = MakePdf(1);
            string output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

            // The backslash in "Statuts\\Certificat" nests the Certificat bookmark under Statuts.
            // That is why only two top-level outlines are expected, Statuts and Registres.
            PdfHelper.MergePdfs(output, true,
                new PdfMergeFile(section1, PdfMergeSide.Right, "Statuts", true),
                new PdfMergeFile(doc1, PdfMergeSide.Any, "Statuts\\Certificat", false),
                new PdfMergeFile(section2, PdfMergeSide.Right, "Registres", true));

            using (var merged = PdfReader.Open(output, PdfDocumentOpenMode.Import))
            {
                // 1 section page + 2 document pages, then a blank page so page 5 is a right page.
                Assert.Equal(5, merged.PageCount);
            }
            using (var merged = PdfReader.Open(output, PdfDocumentOpenMode.Modify))
            {
                Assert.Equal(2, merged.Outlines.Count);
                Assert.Equal("Statuts", merged.Outlines[0].Title);
                Assert.Equal("Certificat", merged.Outlines[0].Outlines[0].Title);
            }
            // Passing true made the merge delete its sources, so the section and document files
            // are gone.
            Assert.False(File.Exists(section1));
            Assert.False(File.Exists(doc1));
            File.Delete(output);
        }

        [Fact]
        public void SourcesAreKeptWhenAsked()
        {
            string front = MakePdf(1), back = MakePdf(1);
            string output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

            // Passing false keeps both sources. Two one-page files with no side rule merge into
            // two pages with no blank page added.
            PdfHelper.MergePdfs(output, false, front, back);

            using (var merged = PdfReader.Open(output, PdfDocumentOpenMode.Import))
                Assert.Equal(2, merged.PageCount);
            Assert.True(File.Exists(front));
            Assert.True(File.Exists(back));
            File.Delete(front); File.Delete(back); File.Delete(output);
        }
    }
}
