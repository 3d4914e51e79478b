namespace OBVATO.Core.SOQUIJ.BusinessTools
{
    /// <summary>
    /// Outcome of a call to the service: its status, the message to show and, when the login was
    /// refused, the page where the user can sign in again.
    /// </summary>
    public class ConnectionResult
    {
        public ConnectionStatus Status { get; set; }
        public string Message { get; set; }
        public string UrlToRedirect { get; set; }
    }
}
