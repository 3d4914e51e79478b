using System;
using System.Text.RegularExpressions;

namespace OBVATO.Core.SOQUIJ.BusinessTools
{
    /// <summary>
    /// Prepares a docket page returned by the service for the program's embedded browser.
    /// </summary>
    public static class BTSoquijHTML
    {
        private const string c_Charset = "<meta charset=\"utf-8\" />";
        private const string c_Compatible = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />";

        /// <summary>
        /// Declares the page as UTF-8 and asks the embedded browser for its current rendering mode,
        /// so accented text and the page's styles show as on the service's site. A page without a
        /// head gets one; null or empty text is returned as it is.
        /// </summary>
        public static string FormatHTMLToDisplay(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            string meta = string.Empty;
            if (!Regex.IsMatch(html, "<meta[^>]+charset", RegexOptions.IgnoreCase))
                meta += c_Charset;
            if (!Regex.IsMatch(html, "X-UA-Compatible", RegexOptions.IgnoreCase))
                meta += c_Compatible;
            if (meta.Length == 0)
                return html;

            Match head = Regex.Match(html, "<head[^>]*>", RegexOptions.IgnoreCase);
            if (head.Success)
                return html.Insert(head.Index + head.Length, meta);

            Match root = Regex.Match(html, "<html[^>]*>", RegexOptions.IgnoreCase);
            if (root.Success)
                return html.Insert(root.Index + root.Length, "<head>" + meta + "</head>");

            return "<html><head>" + meta + "</head><body>" + html + "</body></html>";
        }
    }
}
