/*
 * Builds PDFs and an e-mail body from HTML templates, then reads the PDFs back with
 * PdfPages.Texts, whose page texts are compared as '|'-joined lines and whose out parameter gives
 * each page's size. Each instance sets up storage over the fixture's database and a temporary
 * folder, and the folder is removed on disposal. The cases cover JCPage size and orientation, a
 * JCRepeat block repeated per report row, a header and footer on every page with page-number
 * placeholders, and {TAG} fields filled from a matter.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Pdf;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// Documents made from HTML templates (the certificates' and letters' templates, the HTML saved as a
    /// PDF with its header and footer), read back page by page, and an e-mail template merged with a matter.
    /// </summary>
    public class HtmlPdfTests : IClassFixture<DatabaseFixture>, IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "obvato-pdf-" + Guid.NewGuid().ToString("N"));
        private readonly Context m_context;

        public HtmlPdfTests(DatabaseFixture db)
        {
            Directory.CreateDirectory(m_folder);
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            // The storage is initialized before the context uses it, and the test fails at once if
            // that doesn't succeed.
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private string Write(string name, string text)
        {
            string file = Path.Combine(m_folder, name);
            // This creates any subfolder named in the path before the file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text, Encoding.UTF8);
            return file;
        }

        [Fact]
        public void HtmlTemplateRepeatsItsBlockForEachRowOnPagesOfItsSizeAndOrientation()
        {
            // JCRepeat2 opens the block and </JCRepeat> closes it. The expected pages show two
            // rows per page, Alpha and Beta then Gamma, with the heading and the closing paragraph
            // repeated on each page.
            string template = Write("Liste.html", "<html><head><title>Liste</title></head>\n<Body><JCPage Size=\"Legal\" Orientation=\"Landscape\"></JCPage><h1>Actionnaires</h1>\n"
                + "<JCRepeat2>\n<p>{RPT_Name}</p>\n</JCRepeat>\n<p>Fin</p></Body></html>");
            string output = Path.Combine(m_folder, "out.pdf");

            new ValriRioPdfGenerator(new FieldLoader90(m_context), m_context).GenerateFromReport(new RowReport(m_context, new[] { "Alpha" }, new[] { "Beta" }, new[] { "Gamma" }), template, null, output);

            var pages = PdfPages.Texts(output, out var sizes);
            Assert.Equal(new[] { "Actionnaires|Alpha|Beta|Fin", "Actionnaires|Gamma|Fin" }, pages);
            // Legal landscape is 14 by 8.5 inches, which is 1008 by 612 points, on every page.
            Assert.All(sizes, x => Assert.Equal(new double[] { 1008, 612 }, x));
        }

        [Fact]
        public void HtmlWithHeaderAndFooterRunsOverPagesUnderTheHeader()
        {
            string body = string.Concat(Enumerable.Range(1, 80).Select(i => "<p>Clause " + i + "</p>"));
            // &p; and &P; stand for the current page number and the page count, as the footer
            // check below expects. The margin attributes leave room above and below for the header
            // and footer.
            string html = "<html><body><main margintop=\"36\" marginbottom=\"36\"><header><p>Convention entre actionnaires</p></header>" + body
                + "<footer><p>Page &p; de &P;</p></footer></main></body></html>";
            string output = Path.Combine(m_folder, "out.pdf");

            using (var stream = File.Create(output))
                ValriRioPdfHelper.SaveHtmlToPDF(html, stream);

            var pages = PdfPages.Texts(output, out _).Select(x => x.Split('|').ToList()).ToList();
            // Eighty paragraphs must overflow one page, so the header and footer are checked
            // across at least two pages.
            Assert.True(pages.Count >= 2);
            for (int i = 0; i < pages.Count; i++)
            {
                Assert.Equal("Convention entre actionnaires", pages[i].First());
                Assert.Equal("Page " + (i + 1) + " de " + pages.Count, pages[i].Last());
            }
            // Dropping each page's first and last line leaves the body. The clauses must come
            // through in order, none lost or repeated at a page break.
            var clauses = pages.SelectMany(x => x.Skip(1).Take(x.Count - 2)).ToList();
            Assert.Equal(Enumerable.Range(1, 80).Select(i => "Clause " + i), clauses);
        }

        [Fact]
        public void InvoiceEmailBodyIsMergedWithTheMattersFields()
        {
            Matter matter = new Matter(m_context) { Number = "2024-0001", Description = "Bail commercial" };
            Assert.Equal(Status.Success, matter.Save());
            var content = new ContentEmail(m_context) { Text = "<html><head><title>Facture</title></head><Body><p>Dossier {MAT_Number} : {MAT_Description}</p></Body></html>" };
            var fieldLoader = new FieldLoader90(m_context);
            // ForceValues makes this matter the source of the MAT_ fields used in the template.
            fieldLoader.ForceValues(matter);

            string body = ValriRioPdfHelper.GenerateHtmlFromContentEmail(content, fieldLoader);

            // Only the fields change: the title, the tags and the casing of <Body> come back
            // exactly as written.
            Assert.Equal("<html><head><title>Facture</title></head><Body><p>Dossier 2024-0001 : Bail commercial</p></Body></html>", body);
        }
    }
}
