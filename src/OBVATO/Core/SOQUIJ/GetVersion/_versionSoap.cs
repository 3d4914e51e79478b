namespace OBVATO.Core.SOQUIJ.GetVersion {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://soquij.qc.ca/servicespubliques", ConfigurationName="GetVersion._versionSoap")]
    public interface _versionSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://soquij.qc.ca/servicespubliques/GetVersion", ReplyAction="*")]
        GetVersionResponse GetVersion(GetVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://soquij.qc.ca/servicespubliques/GetVersion", ReplyAction="*")]
        System.Threading.Tasks.Task<GetVersionResponse> GetVersionAsync(GetVersionRequest request);
    }
}
