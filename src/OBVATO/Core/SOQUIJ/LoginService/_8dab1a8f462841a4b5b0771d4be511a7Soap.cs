namespace OBVATO.Core.SOQUIJ.LoginService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://soquij.qc.ca/servicespubliques", ConfigurationName="LoginService._8dab1a8f462841a4b5b0771d4be511a7Soap")]
    public interface _8dab1a8f462841a4b5b0771d4be511a7Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://soquij.qc.ca/servicespubliques/LoginClient", ReplyAction="*")]
        LoginClientResponse LoginClient(LoginClientRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://soquij.qc.ca/servicespubliques/LoginClient", ReplyAction="*")]
        System.Threading.Tasks.Task<LoginClientResponse> LoginClientAsync(LoginClientRequest request);
    }
}
