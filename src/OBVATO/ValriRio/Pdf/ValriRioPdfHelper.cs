/*
 * Turns HTML templates and e-mail content into merged HTML, and renders HTML into PDF. The
 * template methods resolve a sibling HTML file of a content template (a Word or HTML variant, else
 * plain .html) and read it as Windows-1252. They then extract the questions to ask, merge answers
 * and field values into the body, or return the file unmerged. Field values come from a
 * FieldLoader90 into which the related objects are forced. SaveHtmlToPDF renders onto Letter
 * pages, taking margins from attributes of the first main element and turning its header and
 * footer into page templates through ParseHeader and ParseFooter.
 */
using HtmlAgilityPack;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExpertPdf.PdfCreator;
using OBVATO.Utilities.Helpers;
using System.Globalization;

namespace OBVATO.ValriRio.Pdf
{
    public static class ValriRioPdfHelper
    {
        #region Properties
        /// <summary>
        /// Created on the first use of Log and shared by every caller of this static class.
        /// </summary>
        private static Logger m_logger;
        private static Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ValriRio.Pdf.ValriRioPdfHelper");
                return m_logger;
            }
        }
        #endregion

        /// <summary>
        /// Returns the questions found in the template's HTML for the given objects, as the same
        /// IJDFieldQuestion type that GenerateHtmlFromTemplate takes as its answers.
        /// </summary>
        public static IEnumerable<IJDFieldQuestion> PrepareHtmlFromTemplate(ContentTemplate template, bool asWord, params object[] relatedToObjs)
        {
            List<IJDFieldQuestion> questions = new List<IJDFieldQuestion>();
            string modelBasePath = JCPathHelper.GetJcSrvPathFromContext(template.Context, JCPathHelper.c_Modele);
            string templatePath = Path.Combine(modelBasePath, template.Path);

            // For a template path ending in Contract.docx, this tries Contract.html_w when asWord
            // is set (else Contract.html_h), then Contract.html; if none exists, it throws.
            var modelPath = Path.ChangeExtension(templatePath, (asWord ? ".html_w" : ".html_h"));
            if (!File.Exists(modelPath))
            {
                modelPath = Path.ChangeExtension(templatePath, ".html");
                if (!File.Exists(modelPath))
                {
                    throw new Exception("Ce modèle n'est pas disponible en HTML");
                }
            }

            // Template files are decoded as Windows-1252 rather than the default UTF-8, matching
            // the charset they declare.
            String html = File.ReadAllText(modelPath, Encoding.GetEncoding(1252));

            FieldLoader90 fieldLoader = new FieldLoader90(template.Context);
            // The related objects are forced into the loader before generation, so merged fields
            // take their values from them.
            fieldLoader.ForceValues(relatedToObjs);

            ValriRioPdfGenerator pdfgen = new ValriRioPdfGenerator(fieldLoader, fieldLoader.Context);
            return pdfgen.PrepareQuestionText(html.RemoveNewLine(" "));
        }

        /// <summary>
        /// Produces merged HTML: the answers become the fusion helper's choices, only the body
        /// passes through fusion, and the head is put back unchanged unless exludeBody asks for the
        /// bare body.
        /// </summary>
        public static string GenerateHtmlFromTemplate(ContentTemplate template, IEnumerable<IJDFieldQuestion> answers, bool asWord, bool exludeBody = false, params object[] relatedToObjs)
        {
            string modelBasePath = JCPathHelper.GetJcSrvPathFromContext(template.Context, JCPathHelper.c_Modele);
            string templatePath = Path.Combine(modelBasePath, template.Path);

            var modelPath = Path.ChangeExtension(templatePath, (asWord ? ".html_w" : ".html_h"));
            if (!File.Exists(modelPath))
            {
                modelPath = Path.ChangeExtension(templatePath, ".html");
                if (!File.Exists(modelPath))
                {
                    throw new Exception("Ce modèle n'est pas disponible en HTML");
                }
            }

            String html = File.ReadAllText(modelPath, Encoding.GetEncoding(1252));

            FieldLoader90 fieldLoader = new FieldLoader90(template.Context);
            fieldLoader.ForceValues(relatedToObjs);

            var gen = new WordFusionHelper(fieldLoader, fieldLoader.Context);
            gen.Choices = answers;

            html = html.RemoveNewLine(" ");
            
            // The text is now a .NET string rather than Windows-1252 bytes, so the meta
            // declaration is switched to UTF-8; only this exact spelling is matched.
            html = html.Replace("content=\"text/html; charset=windows-1252\"", "content=\"text/html; charset=utf-8\"");
            
            // The head is split off at the first <Body tag in any letter case; when the tag is
            // missing or sits at index 0, the header stays empty and the whole text is merged.
            var bodyBegin = html.IndexOf("<Body", StringComparison.OrdinalIgnoreCase);
            string header = "";
            if (bodyBegin > 0)
            {
                header = html.Substring(0, bodyBegin - 1);
                html = html.Substring(bodyBegin);
            }
            // Removes these suffixes wherever they appear, so a class such as
            // MsoListParagraphCxSpFirst becomes MsoListParagraph and every paragraph of a list
            // shares one class.
            html = html.Replace("CxSpFirst", "").Replace("CxSpMiddle", "").Replace("CxSpLast", "");
            // Line breaks in the merged result become <br> so they still show as breaks once the
            // HTML is rendered.
            html = gen.FusionText(html).Replace(Environment.NewLine, "<br>");
            // The bare-body form drops the header entirely and removes only the exact body and
            // html tags that RemoveHTMLBody looks for.
            if(exludeBody == true)
            {
                return RemoveHTMLBody(html);
            }
            return header + html;
        }

        /// <summary>
        /// Returns the HTML variant or plain .html of a template, with the same cleanup as
        /// GenerateHtmlFromTemplate but no field merge; the Word variant is never tried here.
        /// </summary>
        public static string GetRawHTMLTemplate(ContentTemplate template)
        {
            string modelBasePath = JCPathHelper.GetJcSrvPathFromContext(template.Context, JCPathHelper.c_Modele);
            string templatePath = Path.Combine(modelBasePath, template.Path);

            var modelPath = Path.ChangeExtension(templatePath, ".html_h");
            if (!File.Exists(modelPath))
            {
                modelPath = Path.ChangeExtension(templatePath, ".html");
                if (!File.Exists(modelPath))
                {
                    throw new Exception("Ce modèle n'est pas disponible en HTML");
                }
            }

            String html = File.ReadAllText(modelPath, Encoding.GetEncoding(1252));

            html = html.RemoveNewLine(" ");

            html = html.Replace("content=\"text/html; charset=windows-1252\"", "content=\"text/html; charset=utf-8\"");

            var bodyBegin = html.IndexOf("<Body", StringComparison.OrdinalIgnoreCase);
            string header = "";
            if (bodyBegin > 0)
            {
                header = html.Substring(0, bodyBegin - 1);
                html = html.Substring(bodyBegin);
            }

            return header + html;
        }

        /// <summary>
        /// Merges field values into an e-mail body. Text that does not start with "&lt;html"
        /// (compared case-sensitively) is treated as XAML and converted to HTML first.
        /// </summary>
        public static string GenerateHtmlFromContentEmail(ContentEmail content, IFieldLoader fields)
        {
            var gen = new ValriRioPdfGenerator(fields, content.Context);
            string body = content.Text;
            string fusion = "";
            if(!body.StartsWith("<html"))
            {
                body = OBVATO.Core.UI.XamlToHtmlConverter.ConvertXamlToHtml(body);
            }

            var bodyBegin = body.IndexOf("<Body", StringComparison.OrdinalIgnoreCase);
            string header = "";
            // Unlike the template methods, the header here keeps every character up to the <Body
            // tag, and newlines are removed only from the body being merged.
            if (bodyBegin > 0)
            {
                header = body.Substring(0, bodyBegin);
                body = body.Substring(bodyBegin);
            }

            fusion = header + gen.FusionText(body.RemoveNewLine(" "));
            return fusion;
        }

        #region PDF Conversion
        /// <summary>
        /// Renders html into outputPdf; PdfHelper.EnsureInitialisation runs before any ExpertPdf
        /// object is created.
        /// </summary>
        public static void SaveHtmlToPDF(string html, Stream outputPdf)
        {
            PdfHelper.EnsureInitialisation();
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            ExpertPdf.PdfCreator.Document pdfDoc = new ExpertPdf.PdfCreator.Document();

            doc.LoadHtml(html);
            // Only the first <main> element is read for margins, header and footer; without one,
            // the default margins apply and the whole html is rendered as body.
            HtmlNode bodyElement = doc.DocumentNode.Descendants("main").FirstOrDefault();
            float footerHeight = 0;
            Margins docMargin = ParseMargin(bodyElement, pdfDoc, out footerHeight);
            string bodyHtml = html;

            if (bodyElement != null)
            {

                var header = bodyElement.Descendants("header").FirstOrDefault();
                if (header != null)
                {
                    ParseHeader(header, pdfDoc);
                    // Header and footer markup is cut from the body text by plain string replace,
                    // which removes every occurrence of that exact markup; the tag names are also
                    // excluded from rendering below.
                    bodyHtml = bodyHtml.Replace(header.InnerHtml, "");
                }

                var footer = bodyElement.Descendants("footer").FirstOrDefault();
                if (footer != null)
                {
                    ParseFooter(footer, pdfDoc);
                    bodyHtml = bodyHtml.Replace(footer.InnerHtml, "");
                }
            }

            pdfDoc.DocumentInformation.Author = "";
            // A single Letter portrait page is added; Paginate lets the HTML flow onto further
            // pages with the same margins and templates.
            PdfPage mainPage = pdfDoc.AddPage(PageSize.Letter, docMargin, ExpertPdf.PdfCreator.PageOrientation.Portrait);
            HtmlToPdfElement htmlToPdfElement = HtmlHelper.CreateHtmlToPdfElement(() => new HtmlToPdfElement(0, 0, -1, bodyHtml, ""), bodyHtml);
            // The out value from ParseMargin is left plus right margin, so the viewer spans the
            // full page width. For example, a 470-wide client area plus the default 71 + 71 gives
            // 612.
            htmlToPdfElement.HtmlViewerWidth = (int)(mainPage.ClientRectangle.Width + footerHeight);
            htmlToPdfElement.FitWidth = false;
            htmlToPdfElement.BkgTransparency = 0;
            htmlToPdfElement.DrawBackground = false;
            htmlToPdfElement.HtmlExcludedRegionsOptions.HtmlTagNames = new[] { "header", "footer", "title"};
            htmlToPdfElement.Paginate = true;
            mainPage.AddElement(htmlToPdfElement);
            pdfDoc.Save(outputPdf);
        }

        /// <summary>
        /// Reads margintop, marginright, marginbottom and marginleft from the element, each
        /// defaulting to 71. Parsing uses the invariant culture, so "35.5" works under any locale.
        /// A value that fails to parse leaves that margin at 0, because TryParse zeroes its output
        /// on failure.
        /// </summary>
        private static Margins ParseMargin(HtmlNode bodyElement, Document pdfDoc, out float widthMargin)
        {
            float topMargin = 71f;
            float rightMargin = 71f;
            float bottomMargin = 71f;
            float leftMargin = 71f;
            if (bodyElement != null)
            {
                var attribute = bodyElement.Attributes.FirstOrDefault(x => x.Name == "margintop");
                if (attribute != null)
                {
                    float.TryParse(attribute.Value, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out topMargin);
                }
                var attribute1 = bodyElement.Attributes.FirstOrDefault(x => x.Name == "marginright");
                if (attribute1 != null)
                {
                    float.TryParse(attribute1.Value, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out rightMargin);
                }
                var attribute2 = bodyElement.Attributes.FirstOrDefault(x => x.Name == "marginbottom");
                if (attribute2 != null)
                {
                    float.TryParse(attribute2.Value, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out bottomMargin);
                }
                var attribute3 = bodyElement.Attributes.FirstOrDefault(x => x.Name == "marginleft");
                if (attribute3 != null)
                {
                    float.TryParse(attribute3.Value, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out leftMargin);
                }
            }
            // The horizontal total, e.g. marginleft=50 and marginright=30 give 80.
            widthMargin = leftMargin + rightMargin;
            return new Margins(leftMargin, rightMargin, topMargin, bottomMargin);
        }

        /// <summary>
        /// Renders the header HTML once on a throwaway zero-margin page at full page width to learn
        /// its size. It then sizes the header template to the first rendered rectangle and places
        /// the same element in it.
        /// </summary>
        private static void ParseHeader(HtmlNode headerNode, Document pdfDoc)
        {
            ExpertPdf.PdfCreator.HtmlToPdfElement temp = HtmlHelper.CreateHtmlToPdfElement(() => new ExpertPdf.PdfCreator.HtmlToPdfElement(0, 0, -1, headerNode.InnerHtml, ""), headerNode.InnerHtml);
            ExpertPdf.PdfCreator.Document measureDoc = new ExpertPdf.PdfCreator.Document();
            measureDoc.Margins = new Margins(0);
            PdfPage page = measureDoc.AddPage();
            temp.HtmlViewerWidth = (int)page.ClientRectangle.Width;
            temp.FitWidth = false;
            page.AddElement(temp);

            // Index 0 requires the header to have rendered on at least one page.
            pdfDoc.HeaderTemplate = pdfDoc.AddTemplate(temp.RenderedPagesRectangles[0]);
            pdfDoc.HeaderTemplate.AddElement(temp);
        }

        /// <summary>
        /// Same measure-then-template steps as ParseHeader, applied to the footer template.
        /// </summary>
        private static void ParseFooter(HtmlNode footerNode, Document pdfDoc)
        {
            ExpertPdf.PdfCreator.HtmlToPdfElement temp = HtmlHelper.CreateHtmlToPdfElement(() => new ExpertPdf.PdfCreator.HtmlToPdfElement(0, 0, -1, footerNode.InnerHtml, ""), footerNode.InnerHtml);
            ExpertPdf.PdfCreator.Document measureDoc = new ExpertPdf.PdfCreator.Document();
            measureDoc.Margins = new Margins(0);
            PdfPage page = measureDoc.AddPage();
            temp.HtmlViewerWidth = (int)page.ClientRectangle.Width;
            temp.FitWidth = false;
            page.AddElement(temp);

            pdfDoc.FooterTemplate = pdfDoc.AddTemplate(temp.RenderedPagesRectangles[0]);
            pdfDoc.FooterTemplate.AddElement(temp);
        }

        /// <summary>
        /// Matches only these exact literals, so a body tag with other attributes or casing stays
        /// in place; surrounding whitespace is trimmed afterwards.
        /// </summary>
        private static string RemoveHTMLBody(string html)
        {
            html = html.Replace("<body lang=FR-CA>", "");
            html = html.Replace("</body>", "");
            html = html.Replace("</html>", "");
            html = html.Trim();
            return html;
        }
        #endregion

    }

}
