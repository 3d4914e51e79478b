namespace OBVATO.Core.SOQUIJ.Plumitif
{
    /// <summary>
    /// Criteria of the provincial datemaj recherche operation. The program reads the dockets through the REST
    /// service (BTSoquijPlumitif); this contract only completes the older service interfaces.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "Critere_DateMaj_Recherche_Provinciaux", Namespace = "http://schemas.datacontract.org/2004/07/swPlumitifs.Provinciaux")]
    public partial class Critere_DateMaj_Recherche_Provinciaux
    {
    }
}
