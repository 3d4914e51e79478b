namespace OBVATO.Licensing.LicensingSvc {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.vendor.example/Licensing/1/0", ConfigurationName="LicensingSvc.ILicensing")]
    public interface ILicensing {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLicensing", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLicensingRespons" +
            "e")]
        DCLicensingData GetLicensing(DCAuthentification authentification, string productkey, string version, bool activate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLicensing", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLicensingRespons" +
            "e")]
        System.Threading.Tasks.Task<DCLicensingData> GetLicensingAsync(DCAuthentification authentification, string productkey, string version, bool activate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLegacyData", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLegacyDataRe" +
            "sponse")]
        string GetLegacyData(DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLegacyData", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetLegacyDataRe" +
            "sponse")]
        System.Threading.Tasks.Task<string> GetLegacyDataAsync(DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetUpdateFileUrl", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetUpdateFileUrlR" +
            "esponse")]
        string GetUpdateFileUrl(DCAuthentification authentification, string productkey, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetUpdateFileUrl", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetUpdateFileUrlR" +
            "esponse")]
        System.Threading.Tasks.Task<string> GetUpdateFileUrlAsync(DCAuthentification authentification, string productkey, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/LegacyDownloadedUpdate", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/LegacyDownloadedUp" +
            "dateResponse")]
        string LegacyDownloadedUpdate(DCAuthentification authentification, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/LegacyDownloadedUpdate", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/LegacyDownloadedUp" +
            "dateResponse")]
        System.Threading.Tasks.Task<string> LegacyDownloadedUpdateAsync(DCAuthentification authentification, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTemplateLibraries", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTemplateLibrar" +
            "iesResponse")]
        DCTemplateLibraryData GetTemplateLibraries(DCAuthentification authentification, int type, string productkey, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTemplateLibraries", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTemplateLibrar" +
            "iesResponse")]
        System.Threading.Tasks.Task<DCTemplateLibraryData> GetTemplateLibrariesAsync(DCAuthentification authentification, int type, string productkey, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetServerTime", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetServerTimeRespo" +
            "nse")]
        System.DateTime GetServerTime();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetServerTime", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetServerTimeRespo" +
            "nse")]
        System.Threading.Tasks.Task<System.DateTime> GetServerTimeAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTempPasswordLifeSpan", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTempPasswordLif" +
            "eSpanResponse")]
        System.TimeSpan GetTempPasswordLifeSpan();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTempPasswordLifeSpan", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetTempPasswordLif" +
            "eSpanResponse")]
        System.Threading.Tasks.Task<System.TimeSpan> GetTempPasswordLifeSpanAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetAccessTypes", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetAccessTypesResp" +
            "onse")]
        System.Collections.Generic.List<DCLicensingItemDescription> GetAccessTypes(DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetAccessTypes", ReplyAction="http://namespace.vendor.example/Licensing/1/0/ILicensing/GetAccessTypesResp" +
            "onse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<DCLicensingItemDescription>> GetAccessTypesAsync(DCAuthentification authentification);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LicensingClient : System.ServiceModel.ClientBase<ILicensing>, ILicensing {
        
        public LicensingClient() {
        }
        
        public LicensingClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicensingClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicensingClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicensingClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public DCLicensingData GetLicensing(DCAuthentification authentification, string productkey, string version, bool activate) {
            return base.Channel.GetLicensing(authentification, productkey, version, activate);
        }
        
        public System.Threading.Tasks.Task<DCLicensingData> GetLicensingAsync(DCAuthentification authentification, string productkey, string version, bool activate) {
            return base.Channel.GetLicensingAsync(authentification, productkey, version, activate);
        }
        
        public string GetLegacyData(DCAuthentification authentification) {
            return base.Channel.GetLegacyData(authentification);
        }
        
        public System.Threading.Tasks.Task<string> GetLegacyDataAsync(DCAuthentification authentification) {
            return base.Channel.GetLegacyDataAsync(authentification);
        }
        
        public string GetUpdateFileUrl(DCAuthentification authentification, string productkey, string version) {
            return base.Channel.GetUpdateFileUrl(authentification, productkey, version);
        }
        
        public System.Threading.Tasks.Task<string> GetUpdateFileUrlAsync(DCAuthentification authentification, string productkey, string version) {
            return base.Channel.GetUpdateFileUrlAsync(authentification, productkey, version);
        }
        
        public string LegacyDownloadedUpdate(DCAuthentification authentification, string version) {
            return base.Channel.LegacyDownloadedUpdate(authentification, version);
        }
        
        public System.Threading.Tasks.Task<string> LegacyDownloadedUpdateAsync(DCAuthentification authentification, string version) {
            return base.Channel.LegacyDownloadedUpdateAsync(authentification, version);
        }
        
        public DCTemplateLibraryData GetTemplateLibraries(DCAuthentification authentification, int type, string productkey, string version) {
            return base.Channel.GetTemplateLibraries(authentification, type, productkey, version);
        }
        
        public System.Threading.Tasks.Task<DCTemplateLibraryData> GetTemplateLibrariesAsync(DCAuthentification authentification, int type, string productkey, string version) {
            return base.Channel.GetTemplateLibrariesAsync(authentification, type, productkey, version);
        }
        
        public System.DateTime GetServerTime() {
            return base.Channel.GetServerTime();
        }
        
        public System.Threading.Tasks.Task<System.DateTime> GetServerTimeAsync() {
            return base.Channel.GetServerTimeAsync();
        }
        
        public System.TimeSpan GetTempPasswordLifeSpan() {
            return base.Channel.GetTempPasswordLifeSpan();
        }
        
        public System.Threading.Tasks.Task<System.TimeSpan> GetTempPasswordLifeSpanAsync() {
            return base.Channel.GetTempPasswordLifeSpanAsync();
        }
        
        public System.Collections.Generic.List<DCLicensingItemDescription> GetAccessTypes(DCAuthentification authentification) {
            return base.Channel.GetAccessTypes(authentification);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<DCLicensingItemDescription>> GetAccessTypesAsync(DCAuthentification authentification) {
            return base.Channel.GetAccessTypesAsync(authentification);
        }
    }
}
