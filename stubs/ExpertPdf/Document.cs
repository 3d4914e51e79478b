// Stand-in for ExpertPdf.PdfCreator.Document (ExpertPdf, not served): a PDF built page by page, new or on top
// of the pages of an existing PDF, with header and footer templates and standard fonts, saved through the
// served iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;

namespace ExpertPdf.PdfCreator
{
    public class Document : IDisposable
    {
        private readonly List<PdfReader> m_Readers = new List<PdfReader>();

        public Document()
        {
        }

        /// <summary>Opens an existing PDF: its pages become the document's pages, drawn under new elements.</summary>
        public Document(string path) : this(File.ReadAllBytes(path))
        {
        }

        public Document(Stream stream) : this(ReadAll(stream))
        {
        }

        private Document(byte[] pdf)
        {
            var reader = new PdfReader(pdf);
            m_Readers.Add(reader);
            for (int n = 1; n <= reader.NumberOfPages; n++)
            {
                var size = reader.GetPageSizeWithRotation(n);
                Pages.Add(new PdfPage(this, new PageSize(size.Width, size.Height), new Margins(), PageOrientation.Portrait) { SourceReader = reader, SourcePage = n });
            }
        }

        public DocumentInformation DocumentInformation { get; } = new DocumentInformation();

        public ViewerPreferences ViewerPreferences { get; } = new ViewerPreferences();

        /// <summary>Margins of the pages added without their own.</summary>
        public Margins Margins { get; set; } = new Margins();

        public PdfFontCollection Fonts { get; } = new PdfFontCollection();

        public List<PdfPage> Pages { get; } = new List<PdfPage>();

        public Template HeaderTemplate { get; set; }

        public Template FooterTemplate { get; set; }

        public PdfPage AddPage()
        {
            return AddPage(PageSize.Letter, Margins, PageOrientation.Portrait);
        }

        public PdfPage AddPage(PageSize size, Margins margins)
        {
            return AddPage(size, margins, PageOrientation.Portrait);
        }

        public PdfPage AddPage(PageSize size, Margins margins, PageOrientation orientation)
        {
            var page = new PdfPage(this, size, margins, orientation);
            Pages.Add(page);
            return page;
        }

        /// <summary>Adds a copy of another document's page (its PDF page, not its elements).</summary>
        public PdfPage AddPage(PdfPage page)
        {
            var copy = new PdfPage(this, page.PageSize, page.Margins, PageOrientation.Portrait) { SourceReader = page.SourceReader, SourcePage = page.SourcePage };
            Pages.Add(copy);
            return copy;
        }

        public PdfFont AddFont(StdFontBaseFamily family)
        {
            var font = PdfFont.FromStandard(family);
            Fonts.Add(font);
            return font;
        }

        /// <summary>
        /// This stub returns a template that the document does not keep, so it is drawn only once
        /// it is set as HeaderTemplate or FooterTemplate. In the library, a template added to the
        /// document is drawn on every page.
        /// </summary>
        public Template AddTemplate(float width, float height)
        {
            return new Template(width, height);
        }

        public Template AddTemplate(RectangleF bounds)
        {
            return new Template(bounds.Width, bounds.Height);
        }

        public byte[] Save()
        {
            using (var memory = new MemoryStream())
            {
                Save(memory);
                return memory.ToArray();
            }
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Save());
        }

        public void Save(Stream stream)
        {
            if (Pages.Count == 0)
                AddPage();
            var first = Pages[0].PageSize;
            var document = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(first.Width, first.Height));
            PdfWriter writer = PdfWriter.GetInstance(document, stream);
            writer.CloseStream = false;
            if (!string.IsNullOrEmpty(DocumentInformation.Author))
                document.AddAuthor(DocumentInformation.Author);
            if (!string.IsNullOrEmpty(DocumentInformation.Title))
                document.AddTitle(DocumentInformation.Title);
            if (ViewerPreferences.HideToolbar)
                writer.ViewerPreferences = PdfWriter.HideToolbar;
            document.Open();
            for (int i = 0; i < Pages.Count; i++)
            {
                PdfPage page = Pages[i];
                if (i > 0)
                {
                    document.SetPageSize(new iTextSharp.text.Rectangle(page.PageSize.Width, page.PageSize.Height));
                    document.NewPage();
                }
                writer.PageEmpty = false;
                PdfContentByte cb = writer.DirectContent;
                if (page.SourceReader != null)
                    cb.AddTemplate(writer.GetImportedPage(page.SourceReader, page.SourcePage), 0, 0);
                float top = page.PageSize.Height - page.Margins.Top;
                if (HeaderTemplate != null && (i > 0 || HeaderTemplate.DrawOnFirstPage))
                    HeaderTemplate.Render(new DrawContext(cb, page.Margins.Left, top, i + 1, Pages.Count));
                page.Render(new DrawContext(cb, page.Margins.Left, top - (HeaderTemplate?.Height ?? 0), i + 1, Pages.Count));
                if (FooterTemplate != null && (i > 0 || FooterTemplate.DrawOnFirstPage))
                    FooterTemplate.Render(new DrawContext(cb, page.Margins.Left, page.Margins.Bottom + FooterTemplate.Height, i + 1, Pages.Count));
            }
            document.Close();
            stream.Flush();
        }

        public void Close()
        {
            foreach (var reader in m_Readers)
                reader.Close();
            m_Readers.Clear();
        }

        public void Dispose()
        {
            Close();
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
