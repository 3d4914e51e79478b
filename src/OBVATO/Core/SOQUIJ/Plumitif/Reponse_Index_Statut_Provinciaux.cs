namespace OBVATO.Core.SOQUIJ.Plumitif
{
    /// <summary>
    /// Answer of the provincial index statut operation. The program reads the dockets through the REST
    /// service (BTSoquijPlumitif); this contract only completes the older service interfaces.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "Reponse_Index_Statut_Provinciaux", Namespace = "http://schemas.datacontract.org/2004/07/swPlumitifs.Provinciaux")]
    public partial class Reponse_Index_Statut_Provinciaux
    {
    }
}
