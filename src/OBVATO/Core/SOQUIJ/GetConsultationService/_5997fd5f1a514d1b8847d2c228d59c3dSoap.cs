namespace OBVATO.Core.SOQUIJ.GetConsultationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://soquij.qc.ca/servicespubliques", ConfigurationName="GetConsultationService._5997fd5f1a514d1b8847d2c228d59c3dSoap")]
    public interface _5997fd5f1a514d1b8847d2c228d59c3dSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://soquij.qc.ca/servicespubliques/GetConsultation", ReplyAction="*")]
        GetConsultationResponse GetConsultation(GetConsultationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://soquij.qc.ca/servicespubliques/GetConsultation", ReplyAction="*")]
        System.Threading.Tasks.Task<GetConsultationResponse> GetConsultationAsync(GetConsultationRequest request);
    }
}
