namespace OBVATO.Core.SOQUIJ.Plumitif
{
    /// <summary>
    /// Criteria of the municipal index recherche operation (the contract spells it so). The program reads the dockets through the REST
    /// service (BTSoquijPlumitif); this contract only completes the older service interfaces.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "Critiere_Index_Recherche_Municipaux", Namespace = "http://schemas.datacontract.org/2004/07/swPlumitifs.Municipaux")]
    public partial class Critiere_Index_Recherche_Municipaux
    {
    }
}
