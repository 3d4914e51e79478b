namespace OBVATO.Licensing.LicManagementSvc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.fenmero.ca/LicensingManagement/1/0", ConfigurationName="LicManagementSvc.ILicensingManagement")]
    public interface ILicensingManagement {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetLicensingData" +
            "", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetLicensingDataResponse" +
            "")]
        OBVATO.Licensing.LicensingSvc.DCLicensingData GetLicensingData(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string productkey, int externalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetLicensingData" +
            "", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetLicensingDataResponse" +
            "")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingData> GetLicensingDataAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string productkey, int externalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SyncLicensi" +
            "ngData", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SyncLicensingDataRespo" +
            "nse")]
        bool SyncLicensingData(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingData licensingData, string productkey, int externalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SyncLicensi" +
            "ngData", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SyncLicensingDataRespo" +
            "nse")]
        System.Threading.Tasks.Task<bool> SyncLicensingDataAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingData licensingData, string productkey, int externalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemD" +
            "escriptions", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemDescriptio" +
            "nsResponse")]
        OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] GetItemDescriptions(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemD" +
            "escriptions", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemDescriptio" +
            "nsResponse")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[]> GetItemDescriptionsAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetItemDes" +
            "criptions", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetItemDescription" +
            "sResponse")]
        bool SetItemDescriptions(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] itemDesciptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetItemDes" +
            "criptions", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetItemDescription" +
            "sResponse")]
        System.Threading.Tasks.Task<bool> SetItemDescriptionsAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] itemDesciptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetProduc" +
            "tUpdates", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetProductUpdatesRe" +
            "sponse")]
        DCProductUpdate[] GetProductUpdates(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetProduc" +
            "tUpdates", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetProductUpdatesRe" +
            "sponse")]
        System.Threading.Tasks.Task<DCProductUpdate[]> GetProductUpdatesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveProduc" +
            "tUpdates", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveProductUpdatesR" +
            "esponse")]
        bool SaveProductUpdates(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, DCProductUpdate[] productUpdates);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveProduc" +
            "tUpdates", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveProductUpdatesR" +
            "esponse")]
        System.Threading.Tasks.Task<bool> SaveProductUpdatesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, DCProductUpdate[] productUpdates);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteProdu" +
            "ctUpdates", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteProductUpdate" +
            "sResponse")]
        bool DeleteProductUpdates(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] productUpdates);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteProdu" +
            "ctUpdates", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteProductUpdate" +
            "sResponse")]
        System.Threading.Tasks.Task<bool> DeleteProductUpdatesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] productUpdates);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetMaxBeta" +
            "Version", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetMaxBetaVersionRes" +
            "ponse")]
        bool SetMaxBetaVersion(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetMaxBeta" +
            "Version", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SetMaxBetaVersionRes" +
            "ponse")]
        System.Threading.Tasks.Task<bool> SetMaxBetaVersionAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetMaxBeta" +
            "Version", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetMaxBetaVersionRes" +
            "ponse")]
        string GetMaxBetaVersion(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetMaxBeta" +
            "Version", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetMaxBetaVersionRes" +
            "ponse")]
        System.Threading.Tasks.Task<string> GetMaxBetaVersionAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetTemplate" +
            "Libraries", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetTemplateLibrari" +
            "esResponse")]
        OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[] GetTemplateLibraries(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetTemplate" +
            "Libraries", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetTemplateLibrari" +
            "esResponse")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[]> GetTemplateLibrariesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveTempla" +
            "teLibraries", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveTemplateLibra" +
            "riesResponse")]
        bool SaveTemplateLibraries(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[] templateLibraries);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveTempla" +
            "teLibraries", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/SaveTemplateLibra" +
            "riesResponse")]
        System.Threading.Tasks.Task<bool> SaveTemplateLibrariesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[] templateLibraries);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteTempl" +
            "ateLibraries", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteTemplateLi" +
            "brariesResponse")]
        bool DeleteTemplateLibraries(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] templateLibraryIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteTempl" +
            "ateLibraries", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/DeleteTemplateLi" +
            "brariesResponse")]
        System.Threading.Tasks.Task<bool> DeleteTemplateLibrariesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] templateLibraryIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetAccessType" +
            "s", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetAccessTypesResponse")]
        OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] GetAccessTypes(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, bool returnPermissions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetAccessType" +
            "s", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetAccessTypesResponse")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[]> GetAccessTypesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, bool returnPermissions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemD" +
            "escriptionById", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemDescriptio" +
            "nByIdResponse")]
        OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription GetItemDescriptionById(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int id, bool returnPermissions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemD" +
            "escriptionById", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemDescriptio" +
            "nByIdResponse")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription> GetItemDescriptionByIdAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int id, bool returnPermissions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemD" +
            "escriptionByCode", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemDescriptio" +
            "nByCodeResponse")]
        OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription GetItemDescriptionByCode(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string code, bool returnPermissions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemD" +
            "escriptionByCode", ReplyAction="http://namespace.fenmero.ca/LicensingManagement/1/0/ILicensingManagement/GetItemDescriptio" +
            "nByCodeResponse")]
        System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription> GetItemDescriptionByCodeAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string code, bool returnPermissions);
    }
}
