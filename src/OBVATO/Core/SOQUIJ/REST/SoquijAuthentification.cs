namespace OBVATO.Core.SOQUIJ.REST
{
    /// <summary>
    /// Who asks and for which matter, sent with every court-records request.
    /// </summary>
    public class SoquijAuthentification
    {
        public string Utilisateur { get; set; }
        public string Dossier { get; set; }
    }
}
