namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// A corporation that amalgamated into the one of a profile report: its name and number.
    /// </summary>
    public class JCESCOBNISAmalgamatingCorporation
    {
        public string CorporateName { get; set; }
        public long CorporateNumber { get; set; }
    }
}
