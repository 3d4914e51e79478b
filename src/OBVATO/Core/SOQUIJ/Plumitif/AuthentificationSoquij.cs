namespace OBVATO.Core.SOQUIJ.Plumitif
{
    /// <summary>
    /// Credentials sent with every call of the court-records services. The program reads the dockets through the REST
    /// service (BTSoquijPlumitif); this contract only completes the older service interfaces.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "AuthentificationSoquij", Namespace = "http://schemas.datacontract.org/2004/07/swPlumitifs")]
    public partial class AuthentificationSoquij
    {
    }
}
