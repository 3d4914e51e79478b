// Stand-in for ExpertPdf.PdfCreator.PdfPage and Template (ExpertPdf, not served): a page (blank, or taken from
// an existing PDF) or a header/footer template, holding what its elements will draw.
using System;
using System.Collections.Generic;
using System.Drawing;
using iTextSharp.text.pdf;

namespace ExpertPdf.PdfCreator
{
    /// <summary>Where drawing goes: the content of one output page and the origin of a client area.</summary>
    internal class DrawContext
    {
        private readonly float m_Left;
        private readonly float m_Top;

        public DrawContext(PdfContentByte content, float left, float top, int pageNumber, int pageCount)
        {
            Content = content;
            m_Left = left;
            m_Top = top;
            PageNumber = pageNumber;
            PageCount = pageCount;
        }

        public PdfContentByte Content { get; private set; }

        public int PageNumber { get; private set; }

        public int PageCount { get; private set; }

        /// <summary>Client x to PDF x.</summary>
        public float X(float x)
        {
            return m_Left + x;
        }

        /// <summary>Client y (downwards from the top) to PDF y (upwards from the bottom).</summary>
        public float Y(float y)
        {
            return m_Top - y;
        }

        /// <summary>Page number fields of headers and footers: &amp;p; is the page, &amp;P; the page count.</summary>
        public string Substitute(string text)
        {
            return text.Replace("&p;", PageNumber.ToString()).Replace("&P;", PageCount.ToString());
        }
    }

    public abstract class PdfPageBase
    {
        private readonly List<Action<DrawContext>> m_Drawing = new List<Action<DrawContext>>();

        /// <summary>The area elements are placed in, from (0, 0) at its top left.</summary>
        public abstract RectangleF ClientRectangle { get; }

        public AddElementResult AddElement(PageElement element)
        {
            return element.Place(this);
        }

        internal virtual int PageIndex
        {
            get { return 0; }
        }

        internal virtual bool CanContinue
        {
            get { return false; }
        }

        internal virtual PdfPageBase Continue()
        {
            throw new InvalidOperationException("A template holds one page only.");
        }

        internal void Draw(Action<DrawContext> drawing)
        {
            m_Drawing.Add(drawing);
        }

        internal void Render(DrawContext context)
        {
            foreach (var drawing in m_Drawing)
                drawing(context);
        }
    }

    public class PdfPage : PdfPageBase
    {
        private readonly Document m_Document;

        internal PdfPage(Document document, PageSize size, Margins margins, PageOrientation orientation)
        {
            m_Document = document;
            Orientation = orientation;
            PageSize = orientation == PageOrientation.Landscape ? new PageSize(size.Height, size.Width) : size;
            Margins = margins ?? new Margins();
        }

        /// <summary>The page's size, already turned for its orientation.</summary>
        public PageSize PageSize { get; private set; }

        public Margins Margins { get; private set; }

        public PageOrientation Orientation { get; private set; }

        /// <summary>The page of an existing PDF drawn under the elements, if any.</summary>
        internal PdfReader SourceReader { get; set; }

        internal int SourcePage { get; set; }

        public override RectangleF ClientRectangle
        {
            get
            {
                float header = m_Document.HeaderTemplate?.Height ?? 0;
                float footer = m_Document.FooterTemplate?.Height ?? 0;
                return new RectangleF(0, 0, PageSize.Width - Margins.Left - Margins.Right, PageSize.Height - Margins.Top - Margins.Bottom - header - footer);
            }
        }

        internal override int PageIndex
        {
            get { return m_Document.Pages.IndexOf(this); }
        }

        internal override bool CanContinue
        {
            get { return true; }
        }

        /// <summary>The page after this one, added with the same size and margins when there is none.</summary>
        internal override PdfPageBase Continue()
        {
            int index = PageIndex;
            if (index + 1 < m_Document.Pages.Count)
                return m_Document.Pages[index + 1];
            return m_Document.AddPage(PageSize, Margins, PageOrientation.Portrait);
        }
    }

    public class Template : PdfPageBase
    {
        internal Template(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; private set; }

        public float Height { get; private set; }

        /// <summary>When false, the template is left off the first page.</summary>
        public bool DrawOnFirstPage { get; set; } = true;

        public override RectangleF ClientRectangle
        {
            get { return new RectangleF(0, 0, Width, Height); }
        }

        public SizeF MeasureString(string text, PdfFont font)
        {
            var lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            float width = 0;
            foreach (var line in lines)
                width = Math.Max(width, font.Width(line));
            return new SizeF(width, lines.Length * font.Leading);
        }
    }
}
