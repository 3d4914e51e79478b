namespace OBVATO.Core.SOQUIJ.REST
{
    /// <summary>
    /// Body of a docket lookup, serialized to JSON with these member names.
    /// </summary>
    public class SoquijRequest
    {
        public SoquijAuthentification authentification { get; set; }
        public SoquijOpDosProvCriteria critere { get; set; }
    }
}
