namespace OBVATO.Core.CAIJ.CAIBrataBexs {
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.caij.qc.ca/Public/eLOIS", ConfigurationName="CAIBrataBexs.IServiceVersion")]
    public interface IServiceVersion {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/IServiceVersion/GetServiceVersions", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/IServiceVersion/GetServiceVersionsResponse")]
        VersionsList GetServiceVersions(string key, string serviceNamespace);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/IServiceVersion/GetServiceVersions", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/IServiceVersion/GetServiceVersionsResponse")]
        System.Threading.Tasks.Task<VersionsList> GetServiceVersionsAsync(string key, string serviceNamespace);
    }
}
