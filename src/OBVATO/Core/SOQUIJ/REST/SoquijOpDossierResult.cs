namespace OBVATO.Core.SOQUIJ.REST
{
    /// <summary>
    /// Answer of a docket lookup: the docket content (an HTML page or plain text) and the
    /// service's message.
    /// </summary>
    public class SoquijOpDossierResult
    {
        public string ContenuDossier { get; set; }
        public string Message { get; set; }
    }
}
