namespace OBVATO.Core.SOQUIJ.GetConsultationService
{
    /// <summary>
    /// Response message of the GetConsultation operation of the web service: the consultations
    /// of the account, one billed line each.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetConsultationResponse", WrapperNamespace = "https://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetConsultationResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "https://soquij.qc.ca/servicespubliques", Order = 0)]
        public SoquijConsultation[] GetConsultationResult;
    }
}
