// Stand-in for the value types of ExpertPdf.PdfCreator (ExpertPdf PDF creator, not served): sizes, margins,
// colours, line styles, alignments and the options the program sets on HTML elements.
using System.Drawing;

namespace ExpertPdf.PdfCreator
{
    public enum PageOrientation { Portrait, Landscape }

    public enum HorizontalTextAlign { Default, Left, Center, Right, Justify }

    public enum VerticalTextAlign { Top, Middle, Bottom }

    public enum LineDashStyle { Solid, Dash, Dot, DashDot }

    public enum Blending { Normal, Multiply, Screen, Overlay }

    public enum StdFontBaseFamily { Courier, CourierBold, Helvetica, HelveticaBold, TimesRoman, TimesBold }

    /// <summary>Which browser engine renders HTML; the stand-in has one plain renderer for all.</summary>
    public enum RenderingEngine { None, WebKit, IE }

    public enum NetworkProxyType { None, Http, Socks5 }

    /// <summary>A page size in points (1/72 inch).</summary>
    public class PageSize
    {
        public static readonly PageSize Letter = new PageSize(612, 792);
        public static readonly PageSize Legal = new PageSize(612, 1008);
        public static readonly PageSize A4 = new PageSize(595, 842);

        public PageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; private set; }

        public float Height { get; private set; }
    }

    /// <summary>Page margins in points.</summary>
    public class Margins
    {
        public Margins() : this(0)
        {
        }

        public Margins(float all) : this(all, all, all, all)
        {
        }

        public Margins(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Right { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }
    }

    public class PdfColor
    {
        public PdfColor(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    public class LineStyle
    {
        public LineStyle(float lineWidth) : this(lineWidth, LineDashStyle.Solid)
        {
        }

        public LineStyle(float lineWidth, LineDashStyle lineDashStyle)
        {
            LineWidth = lineWidth;
            LineDashStyle = lineDashStyle;
        }

        public float LineWidth { get; set; }

        public LineDashStyle LineDashStyle { get; set; }
    }

    public class DocumentInformation
    {
        public string Author { get; set; }

        public string Title { get; set; }

        public string Subject { get; set; }
    }

    public class ViewerPreferences
    {
        public bool HideToolbar { get; set; }
    }

    /// <summary>Network proxy used to load HTML resources; the stand-in loads none.</summary>
    public class ProxyOptions
    {
        public string HostName { get; set; }

        public NetworkProxyType Type { get; set; }
    }

    /// <summary>HTML tags whose content is left out of the rendering.</summary>
    public class HtmlExcludedRegionsOptions
    {
        public string[] HtmlTagNames { get; set; }
    }

    /// <summary>Where an element ended: the page index and its bounds on that page (client coordinates).</summary>
    public class AddElementResult
    {
        internal AddElementResult(int endPageIndex, RectangleF endPageBounds)
        {
            EndPageIndex = endPageIndex;
            EndPageBounds = endPageBounds;
        }

        public int EndPageIndex { get; private set; }

        public RectangleF EndPageBounds { get; private set; }
    }
}
