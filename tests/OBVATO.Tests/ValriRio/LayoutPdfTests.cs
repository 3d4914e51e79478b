/*
 * Builds PDFs from small XML layouts written into a temporary folder and reads each page's text
 * back with PdfPages.Texts, which also gives the page sizes. Layout composes a one-page layout
 * over page.pdf with fixed cells, record slots and an optional page number, and Cell places one
 * text box at given coordinates. xUnit runs the constructor and Dispose around each test, so each
 * test gets a fresh folder and a context on initialized storage. The minute-book test opens a full
 * firm on the same fixture instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Pdf;
using PdfSharp.Pdf;
using PdfPages = OBVATO.Tests.Support.PdfPages;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// Documents made from XML page layouts, as the minute book, the certificates and the share register
    /// make them, read back page by page.
    /// </summary>
    public class LayoutPdfTests : IClassFixture<DatabaseFixture>, IDisposable
    {
        /// <summary>
        /// A GUID-named folder under the temp path, so each test instance writes its own files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "obvato-pdf-" + Guid.NewGuid().ToString("N"));
        private readonly Context m_context;
        private readonly DatabaseFixture m_db;

        public LayoutPdfTests(DatabaseFixture db)
        {
            m_db = db;
            Directory.CreateDirectory(m_folder);
            // Storage is created on the fixture's database and initialized before the bare context
            // uses it.
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        public void Dispose()
        {
            // Removes the folder with everything the test wrote into it, the generated PDFs
            // included.
            Directory.Delete(m_folder, true);
        }

        private string Write(string name, string text)
        {
            string file = Path.Combine(m_folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text, Encoding.UTF8);
            return file;
        }

        /// <summary>A blank PDF page of the given size, the background of a layout.</summary>
        private void WritePagePdf(string name, double width, double height)
        {
            using (var doc = new PdfDocument())
            {
                var page = doc.AddPage();
                page.Width = PdfSharp.Drawing.XUnit.FromPoint(width);
                page.Height = PdfSharp.Drawing.XUnit.FromPoint(height);
                doc.Save(Path.Combine(m_folder, name));
            }
        }

        /// <summary>
        /// Coordinates are written with the invariant culture, so a culture with a decimal comma
        /// cannot turn 0.5 into "0,5". Every box is 3 wide and 0.4 high.
        /// </summary>
        private static string Cell(string text, double y, double x = 1)
        {
            return "<Cell><Text>" + text + "</Text><Box X=\"" + x.ToString(CultureInfo.InvariantCulture) + "\" Y=\"" + y.ToString(CultureInfo.InvariantCulture) + "\" W=\"3\" H=\"0.4\" /></Cell>";
        }

        /// <summary>
        /// The numbering box, at X 7 and Y 10, is left out entirely when numbering is empty.
        /// </summary>
        private static string Layout(string pageCells, string records, string numbering = "")
        {
            return "<JCRptContent><Config><Fonts><Font><Name>Cambria</Name><Size>11</Size></Font><Font><Size>8</Size></Font></Fonts><NotesFontId>1</NotesFontId></Config>"
                + "<Page><PageTemplate>page.pdf</PageTemplate><PageCells>" + pageCells + "</PageCells><Records>" + records + "</Records>"
                + (numbering.Length > 0 ? "<Numbering><Text>" + numbering + "</Text><Box X=\"7\" Y=\"10\" W=\"1\" H=\"0.4\" /></Numbering>" : "")
                + "</Page></JCRptContent>";
        }

        [Fact]
        public void MinuteBookSectionPageIsDrawnOnTheLayoutsPage()
        {
            // The section layout and its background are looked up in a subfolder named by the
            // current culture's two-letter language code.
            string language = Path.Combine(m_folder, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            Write(Path.Combine(language, "Section.xml"), Layout(Cell("Section : {RPT_SectionName}", 1), ""));
            WritePagePdf(Path.Combine(language, "page.pdf"), 612, 1008);

            string file = new PdfBuilder { Context = m_context, TemplateBasePath = m_folder }.GetSectionPage("Statuts");

            var pages = PdfPages.Texts(file, out var sizes);
            File.Delete(file);
            Assert.Equal("Section : Statuts", Assert.Single(pages));
            // The section page takes the size of the layout's background page, 612 by 1008 points.
            Assert.Equal(new double[] { 612, 1008 }, sizes[0]);
        }

        [Fact]
        public void AMinuteBookHoldsTheSectionPageThenThePdfFiledUnderItOnTheMatter()
        {
            Context context = NewFirm.Open(m_db);
            Assert.True(CoreModule.GetCoreModule(context).SetJCDocumentPath(m_folder));
            Matter matter = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Anne", "Roy"), NewFirm.NewPerson(context, "Luc", "Roy"));
            string language = Path.Combine(m_folder, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            Write(Path.Combine(language, "Section.xml"), Layout(Cell("Section : {RPT_SectionName}", 1), ""));
            WritePagePdf(Path.Combine(language, "page.pdf"), 612, 1008);
            WritePagePdf("acte.pdf", 500, 500);
            JaltetroDoc doc;
            // The document is created on the matter from the bytes of acte.pdf.
            Assert.Equal(Status.Success, BTJaltetro.CreateJALTETRODoc(out doc, context, matter.Id, matter.ClassId, "acte.pdf", new MemoryStream(File.ReadAllBytes(Path.Combine(m_folder, "acte.pdf")))));
            ClassificationItem section = BTClassification.CreateClassificationItem(BTClassification.GetClassificationDef(context, ClassificationSystemIds.MinuteBookSection), new Dictionary<string, string> { { "fr", "Statuts" }, { "en", "Statuts" } }, context);
            Assert.Equal(Status.Success, section.Save());
            // Linking the document to the new section is how it comes to be filed under that
            // section on the matter.
            doc.Classifications.Add(new ClassificationItemLink(context) { ClassificationItemId = section.Id, ObjectClassId = doc.ClassId, ObjectId = doc.Id });
            Assert.Equal(Status.Success, doc.Save());

            // Only the section's id is requested, and the matter supplies the documents filed
            // under it.
            string file = new PdfBuilder { TemplateBasePath = m_folder, DestinationPath = m_folder }.AssemblePdfs(context, null, new List<int> { section.Id }, matter);

            // The document also starts on a right page, after a blank one.
            Assert.Equal(new[] { "Section : Statuts", "", "" }, PdfPages.Texts(file, out var sizes));
            // The third page is the filed document itself, at its own 500 by 500 size.
            Assert.Equal(new double[] { 500, 500 }, sizes[2]);
        }

        [Fact]
        public void ReportRowsFillTheLayoutsRecordSlotsPageAfterPageAndEveryPageIsNumbered()
        {
            WritePagePdf("page.pdf", 612, 792);
            // Two record slots per page, so three rows give two pages: Alpha and Beta on the first
            // page, Gamma on the second. "Registre" repeats on every page, and {PAGE}/{PAGECOUNT}
            // gives 1/2 and 2/2; each page's texts are joined with "|".
            string layout = Write("Certificat.xml", Layout(Cell("Registre", 0.5),
                "<Record><RecordCells>" + Cell("{RPT_Name}", 2) + "</RecordCells></Record><Record><RecordCells>" + Cell("{RPT_Name}", 3) + "</RecordCells></Record>",
                "{PAGE}/{PAGECOUNT}"));
            string output = Path.Combine(m_folder, "out.pdf");

            new ValriRioPdfGenerator(new FieldLoader90(m_context), m_context).GenerateFromReport(new RowReport(m_context, new[] { "Alpha" }, new[] { "Beta" }, new[] { "Gamma" }), layout, null, output);

            var pages = PdfPages.Texts(output, out _);
            Assert.Equal(new[] { "Registre|Alpha|Beta|1/2", "Registre|Gamma|2/2" }, pages);
        }

        [Fact]
        public void ShareRegisterNoteTakesTheNextSlotAndANotedRowNeverEndsAPage()
        {
            WritePagePdf("page.pdf", 612, 792);
            string record = "<Record><RecordCells>{0}</RecordCells></Record>";
            // Three slots per page at Y 2, 3 and 4, each with a name cell at X 0.5 and two empty
            // cells at X 3.5 and 5.
            string records = string.Concat(Enumerable.Range(0, 3).Select(i => string.Format(record, Cell("{RPT_Name}", 2 + i, 0.5) + Cell("", 2 + i, 3.5) + Cell("", 2 + i, 5))));
            string layout = Write("Registre.xml", Layout("", records));
            string output = Path.Combine(m_folder, "out.pdf");

            // Row C carries the note "Transfert approuve" as its second value.
            new ShareReportPdfGenerator(new FieldLoader90(m_context), m_context).GenerateFromReport(
                new RowReport(m_context, new[] { "A" }, new[] { "B" }, new[] { "C", "Transfert approuve" }, new[] { "D" }), layout, null, output);

            // A, B and C would fill page one's three slots, leaving the note no slot there.
            // Because a noted row cannot end a page, C moves to page two with its note in the next
            // slot, and D follows.
            Assert.Equal(new[] { "A|B", "C|Transfert approuve|D" }, PdfPages.Texts(output, out _));
        }
    }
}
