namespace OBVATO.Core.SOQUIJ.REST
{
    /// <summary>
    /// Body of a refused request: the reason, and the page where the user can sign in again.
    /// </summary>
    public class SoquijErrorResult
    {
        public string Message { get; set; }
        public string UrlToRedirect { get; set; }
    }
}
