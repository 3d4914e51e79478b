namespace OBVATO.Core.CAIJ.CAIJArticle {
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.caij.qc.ca/Public/eLOIS", ConfigurationName="CAIJArticle.IArticle")]
    public interface IArticle {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetCurrentVersion", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetCurrentVersionResponse")]
        string GetCurrentVersion(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetCurrentVersion", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetCurrentVersionResponse")]
        System.Threading.Tasks.Task<string> GetCurrentVersionAsync(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetHtmlOverview", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetHtmlOverviewResponse")]
        string GetHtmlOverview(string loiId, string noArticle, string key, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetHtmlOverview", ReplyAction="http://webservices.caij.qc.ca/Public/eLOIS/IArticle/GetHtmlOverviewResponse")]
        System.Threading.Tasks.Task<string> GetHtmlOverviewAsync(string loiId, string noArticle, string key, string version);
    }
}
