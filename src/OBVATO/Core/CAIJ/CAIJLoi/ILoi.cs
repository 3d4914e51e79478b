namespace OBVATO.Core.CAIJ.CAIJLoi {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.caij.qc.ca/Public/eLOIS", ConfigurationName="CAIJLoi.ILoi")]
    public interface ILoi {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetCurrentVersion", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetCurrentVersionResponse")]
        string GetCurrentVersion(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetCurrentVersion", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetCurrentVersionResponse")]
        System.Threading.Tasks.Task<string> GetCurrentVersionAsync(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetAll", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetAllResponse")]
        System.Collections.Generic.Dictionary<string, string> GetAll(string key, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetAll", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/ILoi/GetAllResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetAllAsync(string key, string version);
    }
}
