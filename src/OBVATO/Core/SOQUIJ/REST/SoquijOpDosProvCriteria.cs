namespace OBVATO.Core.SOQUIJ.REST
{
    /// <summary>
    /// Criteria of a docket lookup: the court number and, for provincial records, the consultation
    /// type (a BTSoquijPlumitif.PlumitifTypeV4 value).
    /// </summary>
    public class SoquijOpDosProvCriteria
    {
        public string CleDossier { get; set; }
        public int Type { get; set; }
    }
}
