// Stand-in for the page elements of ExpertPdf.PdfCreator (ExpertPdf, not served): text, lines, rectangles and
// HTML. Coordinates are points from the top left of the page's client area. Placing an element lays it out at
// once (so the result tells where it ended); text that runs past the bottom of a page goes on over new pages.
// HTML is not rendered as a browser would: the stand-in writes its text, paragraph by paragraph.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;

namespace ExpertPdf.PdfCreator
{
    public abstract class PageElement
    {
        /// <summary>Opacity from 0 (invisible) to 100 (opaque).</summary>
        public int Transparency { get; set; } = 100;

        internal abstract AddElementResult Place(PdfPageBase page);

        internal void WithOpacity(PdfContentByte cb, Action draw)
        {
            cb.SaveState();
            if (Transparency < 100)
                cb.SetGState(new PdfGState { FillOpacity = Math.Max(0, Transparency) / 100f, StrokeOpacity = Math.Max(0, Transparency) / 100f });
            draw();
            cb.RestoreState();
        }

        internal static iTextSharp.text.BaseColor ToBaseColor(PdfColor color)
        {
            Color c = color == null ? Color.Black : color.Color;
            return new iTextSharp.text.BaseColor(c.R, c.G, c.B);
        }
    }

    /// <summary>Text laid out in lines within a width; the base of TextElement and HtmlToPdfElement.</summary>
    public abstract class FlowElement : PageElement
    {
        protected FlowElement(float x, float y, float width)
        {
            X = x;
            Y = y;
            Width = width;
        }

        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>Width of the text; zero or less takes the rest of the client width.</summary>
        public float Width { get; set; }

        public PdfColor ForeColor { get; set; } = new PdfColor(Color.Black);

        public HorizontalTextAlign TextAlign { get; set; }

        /// <summary>When false, text past the page bottom is cut instead of going on over new pages.</summary>
        public bool Paginate { get; set; } = true;

        /// <summary>The area filled on each page, after the element was placed.</summary>
        public RectangleF[] RenderedPagesRectangles { get; private set; } = new RectangleF[0];

        internal abstract PdfFont LayoutFont { get; }

        internal abstract IEnumerable<string> Paragraphs();

        protected float m_Rotation;

        internal override AddElementResult Place(PdfPageBase page)
        {
            PdfFont font = LayoutFont;
            float width = Width > 0 ? Width : page.ClientRectangle.Width - X;
            var lines = new List<string>();
            foreach (var paragraph in Paragraphs())
                lines.AddRange(Wrap(paragraph, font, width));

            var rectangles = new List<RectangleF>();
            float y = Y;
            int index = 0;
            PdfPageBase current = page;
            while (true)
            {
                float room = current.ClientRectangle.Height - y;
                int fit = Paginate && m_Rotation == 0 && current.CanContinue ? Math.Max(1, (int)Math.Floor(room / font.Leading)) : lines.Count - index;
                var chunk = lines.Skip(index).Take(fit).ToList();
                float top = y;
                current.Draw(ctx => DrawLines(ctx, chunk, font, top, width));
                rectangles.Add(new RectangleF(X, top, width, chunk.Count * font.Leading));
                index += chunk.Count;
                if (index >= lines.Count)
                    break;
                current = current.Continue();
                y = 0;
            }
            RenderedPagesRectangles = rectangles.ToArray();
            return new AddElementResult(current.PageIndex, rectangles.Last());
        }

        internal virtual void DrawLines(DrawContext ctx, List<string> lines, PdfFont font, float top, float width)
        {
            WithOpacity(ctx.Content, () =>
            {
                PdfContentByte cb = ctx.Content;
                float ox = ctx.X(X), oy = ctx.Y(top);
                if (m_Rotation != 0)
                {
                    double a = -m_Rotation * Math.PI / 180;
                    cb.ConcatCtm((float)Math.Cos(a), (float)Math.Sin(a), (float)-Math.Sin(a), (float)Math.Cos(a), ox, oy);
                    ox = 0;
                    oy = 0;
                }
                ClipTo(ctx);
                cb.BeginText();
                cb.SetFontAndSize(font.BaseFont, font.Size);
                cb.SetColorFill(ToBaseColor(ForeColor));
                for (int i = 0; i < lines.Count; i++)
                {
                    string line = ctx.Substitute(lines[i]);
                    float lineWidth = font.Width(line);
                    float dx = TextAlign == HorizontalTextAlign.Center ? (width - lineWidth) / 2 : TextAlign == HorizontalTextAlign.Right ? width - lineWidth : 0;
                    cb.SetTextMatrix(ox + dx, oy - i * font.Leading - font.Size);
                    cb.ShowText(line);
                }
                cb.EndText();
            });
        }

        internal virtual void ClipTo(DrawContext ctx)
        {
        }

        /// <summary>Breaks a paragraph into lines no wider than the width, at spaces where it can.</summary>
        internal static IEnumerable<string> Wrap(string paragraph, PdfFont font, float width)
        {
            if (string.IsNullOrEmpty(paragraph))
            {
                yield return string.Empty;
                yield break;
            }
            string line = string.Empty;
            foreach (var word in paragraph.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (font.Width(candidate) <= width || line.Length == 0 && font.Width(word) <= width)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0)
                    yield return line;
                line = word;
                while (line.Length > 1 && font.Width(line) > width)
                {
                    int cut = line.Length - 1;
                    while (cut > 1 && font.Width(line.Substring(0, cut)) > width)
                        cut--;
                    yield return line.Substring(0, cut);
                    line = line.Substring(cut);
                }
            }
            yield return line;
        }
    }

    public class TextElement : FlowElement
    {
        public TextElement(float x, float y, string text, PdfFont font) : this(x, y, 0, text, font)
        {
        }

        public TextElement(float x, float y, float width, string text, PdfFont font) : base(x, y, width)
        {
            Text = text;
            Font = font;
        }

        public string Text { get; set; }

        public PdfFont Font { get; set; }

        /// <summary>Drawing is cut to this rectangle (client coordinates) when it is set.</summary>
        public RectangleF ClipRectangle { get; set; }

        /// <summary>Turns the text by the angle in degrees, clockwise, around its top left corner.</summary>
        public void Rotate(float angle)
        {
            m_Rotation = angle;
        }

        internal override PdfFont LayoutFont
        {
            get { return Font; }
        }

        internal override IEnumerable<string> Paragraphs()
        {
            return (Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        }

        internal override void ClipTo(DrawContext ctx)
        {
            if (ClipRectangle.IsEmpty)
                return;
            ctx.Content.Rectangle(ctx.X(ClipRectangle.Left), ctx.Y(ClipRectangle.Bottom), ClipRectangle.Width, ClipRectangle.Height);
            ctx.Content.Clip();
            ctx.Content.NewPath();
        }
    }

    public class HtmlToPdfElement : FlowElement
    {
        private static readonly PdfFont s_Font = new PdfFont(BaseFont.HELVETICA, 10);

        public HtmlToPdfElement(float x, float y, float width, string html, string baseUrl) : this(x, y, width, html, baseUrl, 0)
        {
        }

        public HtmlToPdfElement(float x, float y, float width, string html, string baseUrl, int htmlViewerWidth) : base(x, y, width)
        {
            Html = html;
            BaseUrl = baseUrl;
            HtmlViewerWidth = htmlViewerWidth;
        }

        public string Html { get; set; }

        /// <summary>
        /// This stub never reads BaseUrl. In the library, the HTML's relative URLs, such as images
        /// and style sheets, are resolved against it.
        /// </summary>
        public string BaseUrl { get; set; }

        /// <summary>Width in pixels of the window the HTML is laid out in (the stand-in lays it out to the element's width).</summary>
        public int HtmlViewerWidth { get; set; }

        /// <summary>
        /// This stub ignores FitWidth and always wraps the text to the element's width. In the
        /// library, FitWidth lets the rendered HTML be scaled down to fit that width.
        /// </summary>
        public bool FitWidth { get; set; } = true;

        /// <summary>
        /// This stub reads none of ActiveXEnabled, ScriptsEnabled, ScriptsEnabledInImage,
        /// RenderingEngine and ProxyOptions, because it loads and runs nothing. In the library,
        /// they govern ActiveX controls, JavaScript, the rendering engine and the proxy used while
        /// the HTML is loaded.
        /// </summary>
        public bool ActiveXEnabled { get; set; }

        public bool ScriptsEnabled { get; set; }

        public bool ScriptsEnabledInImage { get; set; }

        public RenderingEngine RenderingEngine { get; set; }

        public ProxyOptions ProxyOptions { get; } = new ProxyOptions();

        public HtmlExcludedRegionsOptions HtmlExcludedRegionsOptions { get; } = new HtmlExcludedRegionsOptions();

        /// <summary>Background opacity from 0 to 100; the stand-in draws no background.</summary>
        public int BkgTransparency { get; set; }

        /// <summary>
        /// This stub ignores DrawBackground and draws no HTML background whatever its value. In the
        /// library, it decides whether the HTML's background is drawn.
        /// </summary>
        public bool DrawBackground { get; set; } = true;

        internal override PdfFont LayoutFont
        {
            get { return s_Font; }
        }

        /// <summary>The HTML's text: scripts, styles, the head and excluded tags dropped, one paragraph per block.</summary>
        internal override IEnumerable<string> Paragraphs()
        {
            string html = Html ?? string.Empty;
            var dropped = new[] { "script", "style", "head" }.Concat(HtmlExcludedRegionsOptions.HtmlTagNames ?? new string[0]);
            foreach (var tag in dropped)
                html = Regex.Replace(html, "<" + tag + @"\b[^>]*>.*?</" + tag + @"\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"\s+", " ");
            html = Regex.Replace(html, @"<(br|/p|/div|/h[1-6]|/li|/tr|/table|/title)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</t[dh]\s*>", "\t", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(html).Split('\n').Select(x => x.Replace('\t', ' ').Trim())
                .Where((x, i) => x.Length > 0 || i > 0);
        }
    }

    public class LineElement : PageElement
    {
        public LineElement(float x1, float y1, float x2, float y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        public float X1 { get; set; }

        public float Y1 { get; set; }

        public float X2 { get; set; }

        public float Y2 { get; set; }

        public LineStyle LineStyle { get; set; } = new LineStyle(1);

        public PdfColor ForeColor { get; set; } = new PdfColor(Color.Black);

        internal override AddElementResult Place(PdfPageBase page)
        {
            page.Draw(ctx => WithOpacity(ctx.Content, () =>
            {
                Stroke(ctx.Content, LineStyle, ForeColor);
                ctx.Content.MoveTo(ctx.X(X1), ctx.Y(Y1));
                ctx.Content.LineTo(ctx.X(X2), ctx.Y(Y2));
                ctx.Content.Stroke();
            }));
            return new AddElementResult(page.PageIndex, RectangleF.FromLTRB(Math.Min(X1, X2), Math.Min(Y1, Y2), Math.Max(X1, X2), Math.Max(Y1, Y2)));
        }

        internal static void Stroke(PdfContentByte cb, LineStyle style, PdfColor color)
        {
            style = style ?? new LineStyle(1);
            cb.SetLineWidth(style.LineWidth);
            cb.SetColorStroke(ToBaseColor(color));
            if (style.LineDashStyle == LineDashStyle.Dash)
                cb.SetLineDash(3 * style.LineWidth, 3 * style.LineWidth, 0);
            else if (style.LineDashStyle == LineDashStyle.Dot)
                cb.SetLineDash(style.LineWidth, 2 * style.LineWidth, 0);
            else if (style.LineDashStyle == LineDashStyle.DashDot)
                cb.SetLineDash(new float[] { 3 * style.LineWidth, 2 * style.LineWidth, style.LineWidth, 2 * style.LineWidth }, 0);
        }
    }

    public class RectangleElement : PageElement
    {
        public RectangleElement(float x, float y, float width, float height)
        {
            Bounds = new RectangleF(x, y, width, height);
        }

        internal RectangleF Bounds { get; private set; }

        /// <summary>The border colour; with no LineStyle the border is one point wide.</summary>
        public PdfColor ForeColor { get; set; } = new PdfColor(Color.Black);

        /// <summary>The fill colour; none when not set.</summary>
        public PdfColor BackColor { get; set; }

        public LineStyle LineStyle { get; set; }

        /// <summary>
        /// This stub never applies Blending, so the rectangle is always painted normally. In the
        /// library, Blending sets how the rectangle's colours mix with what lies under it.
        /// </summary>
        public Blending Blending { get; set; }

        internal override AddElementResult Place(PdfPageBase page)
        {
            page.Draw(ctx => WithOpacity(ctx.Content, () =>
            {
                PdfContentByte cb = ctx.Content;
                LineElement.Stroke(cb, LineStyle, ForeColor);
                cb.Rectangle(ctx.X(Bounds.Left), ctx.Y(Bounds.Bottom), Bounds.Width, Bounds.Height);
                if (BackColor != null)
                {
                    cb.SetColorFill(ToBaseColor(BackColor));
                    cb.FillStroke();
                }
                else
                {
                    cb.Stroke();
                }
            }));
            return new AddElementResult(page.PageIndex, Bounds);
        }
    }
}
