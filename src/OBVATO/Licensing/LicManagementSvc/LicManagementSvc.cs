#pragma warning disable 1591

namespace OBVATO.Licensing.LicManagementSvc {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DCProductUpdate", Namespace="http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    [System.SerializableAttribute()]
    public class DCProductUpdate : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FilenameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FullVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsPublicField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MajorVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductKeyField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Filename {
            get {
                return this.FilenameField;
            }
            set {
                if ((object.ReferenceEquals(this.FilenameField, value) != true)) {
                    this.FilenameField = value;
                    this.RaisePropertyChanged("Filename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FullVersion {
            get {
                return this.FullVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.FullVersionField, value) != true)) {
                    this.FullVersionField = value;
                    this.RaisePropertyChanged("FullVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPublic {
            get {
                return this.IsPublicField;
            }
            set {
                if ((this.IsPublicField.Equals(value) != true)) {
                    this.IsPublicField = value;
                    this.RaisePropertyChanged("IsPublic");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MajorVersion {
            get {
                return this.MajorVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.MajorVersionField, value) != true)) {
                    this.MajorVersionField = value;
                    this.RaisePropertyChanged("MajorVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductKey {
            get {
                return this.ProductKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductKeyField, value) != true)) {
                    this.ProductKeyField = value;
                    this.RaisePropertyChanged("ProductKey");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class LicensingManagementClient : System.ServiceModel.ClientBase<ILicensingManagement>, ILicensingManagement {
        
        public LicensingManagementClient() {
        }
        
        public LicensingManagementClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicensingManagementClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicensingManagementClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicensingManagementClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public OBVATO.Licensing.LicensingSvc.DCLicensingData GetLicensingData(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string productkey, int externalId) {
            return base.Channel.GetLicensingData(authentification, productkey, externalId);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingData> GetLicensingDataAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string productkey, int externalId) {
            return base.Channel.GetLicensingDataAsync(authentification, productkey, externalId);
        }
        
        public bool SyncLicensingData(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingData licensingData, string productkey, int externalId) {
            return base.Channel.SyncLicensingData(authentification, licensingData, productkey, externalId);
        }
        
        public System.Threading.Tasks.Task<bool> SyncLicensingDataAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingData licensingData, string productkey, int externalId) {
            return base.Channel.SyncLicensingDataAsync(authentification, licensingData, productkey, externalId);
        }
        
        public OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] GetItemDescriptions(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification) {
            return base.Channel.GetItemDescriptions(authentification);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[]> GetItemDescriptionsAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification) {
            return base.Channel.GetItemDescriptionsAsync(authentification);
        }
        
        public bool SetItemDescriptions(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] itemDesciptions) {
            return base.Channel.SetItemDescriptions(authentification, itemDesciptions);
        }
        
        public System.Threading.Tasks.Task<bool> SetItemDescriptionsAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] itemDesciptions) {
            return base.Channel.SetItemDescriptionsAsync(authentification, itemDesciptions);
        }
        
        public DCProductUpdate[] GetProductUpdates(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification) {
            return base.Channel.GetProductUpdates(authentification);
        }
        
        public System.Threading.Tasks.Task<DCProductUpdate[]> GetProductUpdatesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification) {
            return base.Channel.GetProductUpdatesAsync(authentification);
        }
        
        public bool SaveProductUpdates(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, DCProductUpdate[] productUpdates) {
            return base.Channel.SaveProductUpdates(authentification, productUpdates);
        }
        
        public System.Threading.Tasks.Task<bool> SaveProductUpdatesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, DCProductUpdate[] productUpdates) {
            return base.Channel.SaveProductUpdatesAsync(authentification, productUpdates);
        }
        
        public bool DeleteProductUpdates(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] productUpdates) {
            return base.Channel.DeleteProductUpdates(authentification, productUpdates);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteProductUpdatesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] productUpdates) {
            return base.Channel.DeleteProductUpdatesAsync(authentification, productUpdates);
        }
        
        public bool SetMaxBetaVersion(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey, string version) {
            return base.Channel.SetMaxBetaVersion(authentification, licLoginName, productKey, version);
        }
        
        public System.Threading.Tasks.Task<bool> SetMaxBetaVersionAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey, string version) {
            return base.Channel.SetMaxBetaVersionAsync(authentification, licLoginName, productKey, version);
        }
        
        public string GetMaxBetaVersion(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey) {
            return base.Channel.GetMaxBetaVersion(authentification, licLoginName, productKey);
        }
        
        public System.Threading.Tasks.Task<string> GetMaxBetaVersionAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string licLoginName, string productKey) {
            return base.Channel.GetMaxBetaVersionAsync(authentification, licLoginName, productKey);
        }
        
        public OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[] GetTemplateLibraries(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int type) {
            return base.Channel.GetTemplateLibraries(authentification, type);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[]> GetTemplateLibrariesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int type) {
            return base.Channel.GetTemplateLibrariesAsync(authentification, type);
        }
        
        public bool SaveTemplateLibraries(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[] templateLibraries) {
            return base.Channel.SaveTemplateLibraries(authentification, templateLibraries);
        }
        
        public System.Threading.Tasks.Task<bool> SaveTemplateLibrariesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, OBVATO.Licensing.LicensingSvc.DCTemplateLibrary[] templateLibraries) {
            return base.Channel.SaveTemplateLibrariesAsync(authentification, templateLibraries);
        }
        
        public bool DeleteTemplateLibraries(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] templateLibraryIds) {
            return base.Channel.DeleteTemplateLibraries(authentification, templateLibraryIds);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteTemplateLibrariesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int[] templateLibraryIds) {
            return base.Channel.DeleteTemplateLibrariesAsync(authentification, templateLibraryIds);
        }
        
        public OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[] GetAccessTypes(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, bool returnPermissions) {
            return base.Channel.GetAccessTypes(authentification, returnPermissions);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription[]> GetAccessTypesAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, bool returnPermissions) {
            return base.Channel.GetAccessTypesAsync(authentification, returnPermissions);
        }
        
        public OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription GetItemDescriptionById(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int id, bool returnPermissions) {
            return base.Channel.GetItemDescriptionById(authentification, id, returnPermissions);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription> GetItemDescriptionByIdAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, int id, bool returnPermissions) {
            return base.Channel.GetItemDescriptionByIdAsync(authentification, id, returnPermissions);
        }
        
        public OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription GetItemDescriptionByCode(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string code, bool returnPermissions) {
            return base.Channel.GetItemDescriptionByCode(authentification, code, returnPermissions);
        }
        
        public System.Threading.Tasks.Task<OBVATO.Licensing.LicensingSvc.DCLicensingItemDescription> GetItemDescriptionByCodeAsync(OBVATO.Licensing.LicensingSvc.DCAuthentification authentification, string code, bool returnPermissions) {
            return base.Channel.GetItemDescriptionByCodeAsync(authentification, code, returnPermissions);
        }
    }
}
#pragma warning restore 1591
