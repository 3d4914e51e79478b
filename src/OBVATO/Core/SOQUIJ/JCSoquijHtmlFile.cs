/*
 * Pairs a URL with page content; JCSoquijResponse builds from it using only Content.
 */
namespace OBVATO.Core.SOQUIJ
{
    public class JCSoquijHtmlFile
    {
        public JCSoquijHtmlFile(string url, string content)
        {
            Url = url;
            Content = content;
        }

        public string Url { get; set; }
        public string Content { get; set; }
    }
}
