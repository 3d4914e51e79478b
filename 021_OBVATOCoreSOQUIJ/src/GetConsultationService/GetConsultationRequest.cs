namespace OBVATO.Core.SOQUIJ.GetConsultationService
{
    /// <summary>
    /// Request message of the GetConsultation operation of the web service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetConsultation", WrapperNamespace = "https://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetConsultationRequest
    {
    }
}
