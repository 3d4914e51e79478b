namespace OBVATO.Core.SOQUIJ.GetConsultationService
{
    /// <summary>
    /// Response message of the GetConsultation operation of the web service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetConsultationResponse", WrapperNamespace = "https://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetConsultationResponse
    {
    }
}
