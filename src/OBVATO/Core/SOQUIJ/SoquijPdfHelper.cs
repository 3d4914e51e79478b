/*
 * Renders SOQUIJ HTML into a letter-size PDF with a header giving a role or plumitif title, court
 * number, access time and the matter with its first client, plus a page-number footer from the
 * second page on. SavePdf writes to a file and returns its path or an empty string; GetPDFStream
 * returns a memory stream or null. Both log exceptions instead of rethrowing.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Pdf;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

using System;
using System.IO;
using System.Linq;
using OBVATO.Core.SOQUIJ.Resources;

namespace OBVATO.Core.SOQUIJ
{
    public static class SoquijPdfHelper
    {
        private static Logger m_logger;

        public static string SavePdf(string html, string fileFullPath, Matter matterRef, string courtNumber, Context context, bool isPlumitif)
        {
            try
            {
                // File.Create creates or overwrites the target, and the using block closes it on
                // both success and failure.
                using (var stream = File.Create(fileFullPath))
                {
                    PdfHelper.EnsureInitialisation();

                    ExpertPdf.PdfCreator.Document doc = new ExpertPdf.PdfCreator.Document();
                    doc.DocumentInformation.Author = "";
                    doc.ViewerPreferences.HideToolbar = false;

                    ExpertPdf.PdfCreator.PdfPage page;

                    page = doc.AddPage(ExpertPdf.PdfCreator.PageSize.Letter, new ExpertPdf.PdfCreator.Margins(36));
                    // AddHeader reads doc.Pages[0] for its widths, so it must run after the page
                    // is added.
                    AddHeader(doc, matterRef, courtNumber, isPlumitif);

                    ExpertPdf.PdfCreator.HtmlToPdfElement htmlToPdfElement;
                    htmlToPdfElement = HtmlHelper.CreateHtmlToPdfElement(() => new ExpertPdf.PdfCreator.HtmlToPdfElement(0, 0, -1, html, ""), html);
                    // Transparency 0 and no background drawing leave the HTML's own background out
                    // of the PDF.
                    htmlToPdfElement.BkgTransparency = 0;
                    htmlToPdfElement.DrawBackground = false;

                    page.AddElement(htmlToPdfElement);

                    doc.Save(stream);

                    return fileFullPath;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                // An empty path tells the caller the PDF was not written.
                return string.Empty;
            }
        }

        public  static Stream GetPDFStream(string html, Matter matterRef, string courtNumber, Context context, bool isPlumitif)
        {
            try
            {
                // The stream is returned undisposed and the caller owns it.
                var stream = new MemoryStream();

                PdfHelper.EnsureInitialisation();

                ExpertPdf.PdfCreator.Document doc = new ExpertPdf.PdfCreator.Document();
                doc.DocumentInformation.Author = "";
                doc.ViewerPreferences.HideToolbar = false;

                ExpertPdf.PdfCreator.PdfPage page;

                page = doc.AddPage(ExpertPdf.PdfCreator.PageSize.Letter, new ExpertPdf.PdfCreator.Margins(36));
                AddHeader(doc, matterRef, courtNumber, isPlumitif);

                ExpertPdf.PdfCreator.HtmlToPdfElement htmlToPdfElement;
                htmlToPdfElement = HtmlHelper.CreateHtmlToPdfElement(() => new ExpertPdf.PdfCreator.HtmlToPdfElement(0, 0, -1, html, ""), html);
                htmlToPdfElement.BkgTransparency = 0;
                htmlToPdfElement.DrawBackground = false;

                page.AddElement(htmlToPdfElement);

                doc.Save(stream);

                return stream;
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                // Null tells the caller no PDF was produced.
                return null;
            }
        }

        private static void AddHeader(ExpertPdf.PdfCreator.Document doc, Matter matterRef, string courtNumber, bool isPlumitif)
        {
            // headerMinLength marks the matter-number part so the trimming loop below never cuts
            // into it.
            var header = string.Format(SoquijStrings.PdfHeaderMatter, matterRef.Number);
            int headerMinLength = header.Length;

            // Only client intervenors are looked up and just the first is used; with none, the
            // header stays the matter number alone.
            var intervenants = BTMatter.GetIntervenorFromMatterBySystemId(matterRef, new int[] { IntervenorRoleSystemIds.Client });
            if (intervenants.Any())
            {
                var intervenant = intervenants.First();
                // Appends the client name and matter description separated by a slash,
                // substituting empty text for missing values.
                header += " " + (!string.IsNullOrEmpty(intervenant.Actor.DisplayName) ? intervenant.Actor.DisplayName : string.Empty) + " / " + (!string.IsNullOrEmpty(matterRef.Description) ? matterRef.Description : string.Empty);
            }

            ExpertPdf.PdfCreator.PdfFont font = doc.Fonts.Add(new System.Drawing.Font(new System.Drawing.FontFamily("Times New Roman"), 12, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point));

            doc.HeaderTemplate = doc.AddTemplate(doc.Pages[0].PageSize.Width, 80);
            var size = doc.HeaderTemplate.MeasureString(header, font);
            // Drops one trailing character at a time and remeasures until the line fits the page
            // width or only the matter-number part is left; ten overflowing characters take ten
            // passes.
            while (header.Length > headerMinLength && size.Width > doc.Pages[0].PageSize.Width)
            {
                header = header.Remove(header.Length - 1);
                size = doc.HeaderTemplate.MeasureString(header, font);
            }

            // Three lines: the court number, the local access time with a 24-hour clock and no
            // leading zero on the hour, and the trimmed matter line.
            string text = string.Format(SoquijStrings.PdfHeaderCour, courtNumber) + Environment.NewLine +
                          string.Format(SoquijStrings.PdfAccessed, DateTime.Now.ToString("yyyy-MM-dd H:mm")) + Environment.NewLine +
                          header;

            // isPlumitif picks the title, which is centered 10 units from the template top.
            string parentFunction = isPlumitif ? SoquijStrings.PdfPlumitifTitle : SoquijStrings.PdfRoleTitle;
            ExpertPdf.PdfCreator.TextElement parentText = new ExpertPdf.PdfCreator.TextElement(0f, 10f, parentFunction, font);
            parentText.TextAlign = ExpertPdf.PdfCreator.HorizontalTextAlign.Center;
            var parentTextPositionAfterDrawing = doc.HeaderTemplate.AddElement(parentText);

            // The detail text starts 5 units below where the title actually ended, so a title that
            // wraps pushes it down.
            ExpertPdf.PdfCreator.TextElement text2 = new ExpertPdf.PdfCreator.TextElement(0f, parentTextPositionAfterDrawing.EndPageBounds.Bottom + 5, text, font);
            text2.TextAlign = ExpertPdf.PdfCreator.HorizontalTextAlign.Left;
            var drawTextResult = doc.HeaderTemplate.AddElement(text2);

            // A thin rule is drawn across the full template width, 5 units above its bottom edge.
            ExpertPdf.PdfCreator.LineElement line = new ExpertPdf.PdfCreator.LineElement(0, doc.HeaderTemplate.ClientRectangle.Bottom - 5, doc.HeaderTemplate.ClientRectangle.Right, doc.HeaderTemplate.ClientRectangle.Bottom - 5);
            line.LineStyle = new ExpertPdf.PdfCreator.LineStyle(0.5f);

            doc.HeaderTemplate.AddElement(line);

            // Footer row
            doc.FooterTemplate = doc.AddTemplate(doc.Pages[0].ClientRectangle.Width, 25);
            // The footer is skipped on the first page.
            doc.FooterTemplate.DrawOnFirstPage = false;

            // Width is measured with &p; replaced by 000, and the text is placed that far from the
            // right edge, leaving room for up to three digits.
            var sizeOfPageNumber = doc.FooterTemplate.MeasureString(SoquijStrings.PdfPage.Replace("&p;", "000"), font);
            ExpertPdf.PdfCreator.TextElement pagingText = new ExpertPdf.PdfCreator.TextElement(doc.FooterTemplate.ClientRectangle.Right - sizeOfPageNumber.Width, 5, SoquijStrings.PdfPage, font);
            pagingText.TextAlign = ExpertPdf.PdfCreator.HorizontalTextAlign.Left;
            drawTextResult = doc.FooterTemplate.AddElement(pagingText);
        }

        /// <summary>
        /// Created on first access and reused for all later logging.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.SOQUIJ.SoquijPdfHelper");
                return m_logger;
            }
        }
    }
}
