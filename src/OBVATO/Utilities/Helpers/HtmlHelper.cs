/*
 * Builds an ExpertPdf HTML-to-PDF element through the supplied factory, then turns off ActiveX,
 * scripts and proxy use before returning it.
 */
using ExpertPdf.PdfCreator;
using System;
using System.Windows.Markup;

namespace OBVATO.Utilities.Helpers
{
    public static class HtmlHelper
    {
        public static HtmlToPdfElement CreateHtmlToPdfElement(Func<HtmlToPdfElement> htmlCreator, string html)
        {
            var htmlToPdfElement = htmlCreator();
            // These settings are applied after the factory runs, so they replace whatever the
            // factory set.
            htmlToPdfElement.ActiveXEnabled = false;
            htmlToPdfElement.ScriptsEnabled = false;
            htmlToPdfElement.ScriptsEnabledInImage = false;
            htmlToPdfElement.RenderingEngine = RenderingEngine.None;
            htmlToPdfElement.ProxyOptions.HostName = "localhost";
            htmlToPdfElement.ProxyOptions.Type = NetworkProxyType.None;

            return htmlToPdfElement;
        }
    }
}
