namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public class RENBEDORSearchCriteriaByNumber : RENBEDORSearchCriteria {
        
        private string numberField;
        
        private string jurisdictionField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
                this.RaisePropertyChanged("number");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string jurisdiction {
            get {
                return this.jurisdictionField;
            }
            set {
                this.jurisdictionField = value;
                this.RaisePropertyChanged("jurisdiction");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public class RENBEDORSearchCriteriaByIndividualName : RENBEDORSearchCriteria {
        
        private RENBEDORIndividualName individualNameField;
        
        private RENBEDORAddress addressField;
        
        private string recordSinceDateField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public RENBEDORIndividualName individualName {
            get {
                return this.individualNameField;
            }
            set {
                this.individualNameField = value;
                this.RaisePropertyChanged("individualName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public RENBEDORAddress address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
                this.RaisePropertyChanged("address");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string recordSinceDate {
            get {
                return this.recordSinceDateField;
            }
            set {
                this.recordSinceDateField = value;
                this.RaisePropertyChanged("recordSinceDate");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public class RENBEDORSearchCriteriaByVinSerial : RENBEDORSearchCriteria {
        
        private string vinSerialField;
        
        private string recordSinceDateField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string vinSerial {
            get {
                return this.vinSerialField;
            }
            set {
                this.vinSerialField = value;
                this.RaisePropertyChanged("vinSerial");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string recordSinceDate {
            get {
                return this.recordSinceDateField;
            }
            set {
                this.recordSinceDateField = value;
                this.RaisePropertyChanged("recordSinceDate");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public class RENBEDORSearchCriteriaByRegistrationNumber : RENBEDORSearchCriteria {
        
        private string numberField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
                this.RaisePropertyChanged("number");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public class RENBEDORSearchCriteriaByAddress : RENBEDORSearchCriteria {
        
        private RENBEDORAddress addressField;
        
        private RENBEDORIndividualName ownerNameField;
        
        private string ownerBusinessNameField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public RENBEDORAddress address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
                this.RaisePropertyChanged("address");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public RENBEDORIndividualName ownerName {
            get {
                return this.ownerNameField;
            }
            set {
                this.ownerNameField = value;
                this.RaisePropertyChanged("ownerName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElement(IsNullable=true)]
        public string ownerBusinessName {
            get {
                return this.ownerBusinessNameField;
            }
            set {
                this.ownerBusinessNameField = value;
                this.RaisePropertyChanged("ownerBusinessName");
            }
        }
    }
}

namespace OBVATO.RENBEDOR.RENBEDORSoap {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RENBEDOROrderManagementClient : System.ServiceModel.ClientBase<RENBEDOROrderManagement>, RENBEDOROrderManagement {
        
        public RENBEDOROrderManagementClient() {
        }
        
        public RENBEDOROrderManagementClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RENBEDOROrderManagementClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RENBEDOROrderManagementClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RENBEDOROrderManagementClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public RENBEDORResponse processSearchOrder(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORPreSearch psData, RENBEDORData parameters) {
            return base.Channel.processSearchOrder(username, password, family, product, subProduct, jurisdiction, subJurisdiction, additionalInfo, criteria, psData, parameters);
        }
        
        public System.Threading.Tasks.Task<RENBEDORResponse> processSearchOrderAsync(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORPreSearch psData, RENBEDORData parameters) {
            return base.Channel.processSearchOrderAsync(username, password, family, product, subProduct, jurisdiction, subJurisdiction, additionalInfo, criteria, psData, parameters);
        }
        
        public RENBEDORResponse processSearchOrderSelection(string username, string password, string orderNumber, int index) {
            return base.Channel.processSearchOrderSelection(username, password, orderNumber, index);
        }
        
        public System.Threading.Tasks.Task<RENBEDORResponse> processSearchOrderSelectionAsync(string username, string password, string orderNumber, int index) {
            return base.Channel.processSearchOrderSelectionAsync(username, password, orderNumber, index);
        }
        
        public ESCPSResponse processPreSearchOrder(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters) {
            return base.Channel.processPreSearchOrder(username, password, presearchType, criteria, parameters);
        }
        
        public System.Threading.Tasks.Task<ESCPSResponse> processPreSearchOrderAsync(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters) {
            return base.Channel.processPreSearchOrderAsync(username, password, presearchType, criteria, parameters);
        }
        
        public ESCPSResponse processAutoPreSearchOrder(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters, RENBEDORProduct renbedorProduct) {
            return base.Channel.processAutoPreSearchOrder(username, password, presearchType, criteria, parameters, renbedorProduct);
        }
        
        public System.Threading.Tasks.Task<ESCPSResponse> processAutoPreSearchOrderAsync(string username, string password, int presearchType, RENBEDORSearchCriteria criteria, RENBEDORData parameters, RENBEDORProduct renbedorProduct) {
            return base.Channel.processAutoPreSearchOrderAsync(username, password, presearchType, criteria, parameters, renbedorProduct);
        }
        
        public RENBEDORResponse processRegistrationOrder(string username, string password, string family, string product, string jurisdiction, RENBEDORPreSearch psData, RENBEDORData parameters) {
            return base.Channel.processRegistrationOrder(username, password, family, product, jurisdiction, psData, parameters);
        }
        
        public System.Threading.Tasks.Task<RENBEDORResponse> processRegistrationOrderAsync(string username, string password, string family, string product, string jurisdiction, RENBEDORPreSearch psData, RENBEDORData parameters) {
            return base.Channel.processRegistrationOrderAsync(username, password, family, product, jurisdiction, psData, parameters);
        }
        
        public RENBEDORResponse checkStatusAndGetResult(string username, string password, string orderNumber, RENBEDORData parameters) {
            return base.Channel.checkStatusAndGetResult(username, password, orderNumber, parameters);
        }
        
        public System.Threading.Tasks.Task<RENBEDORResponse> checkStatusAndGetResultAsync(string username, string password, string orderNumber, RENBEDORData parameters) {
            return base.Channel.checkStatusAndGetResultAsync(username, password, orderNumber, parameters);
        }
        
        public RENBEDORResponse orderSearch(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORData parameters) {
            return base.Channel.orderSearch(username, password, family, product, subProduct, jurisdiction, subJurisdiction, additionalInfo, criteria, parameters);
        }
        
        public System.Threading.Tasks.Task<RENBEDORResponse> orderSearchAsync(string username, string password, string family, string product, string subProduct, string jurisdiction, string subJurisdiction, string additionalInfo, RENBEDORSearchCriteria criteria, RENBEDORData parameters) {
            return base.Channel.orderSearchAsync(username, password, family, product, subProduct, jurisdiction, subJurisdiction, additionalInfo, criteria, parameters);
        }
        
        public RENBEDORResponse getResults(string username, string password, string orderNumber) {
            return base.Channel.getResults(username, password, orderNumber);
        }
        
        public System.Threading.Tasks.Task<RENBEDORResponse> getResultsAsync(string username, string password, string orderNumber) {
            return base.Channel.getResultsAsync(username, password, orderNumber);
        }
        
        public RENBEDORFile[] getResultFiles(string username, string password, string orderNumber) {
            return base.Channel.getResultFiles(username, password, orderNumber);
        }
        
        public System.Threading.Tasks.Task<RENBEDORFile[]> getResultFilesAsync(string username, string password, string orderNumber) {
            return base.Channel.getResultFilesAsync(username, password, orderNumber);
        }
        
        public RENBEDORSimpleResponse validateUser(string username, string password, RENBEDORData parameters) {
            return base.Channel.validateUser(username, password, parameters);
        }
        
        public System.Threading.Tasks.Task<RENBEDORSimpleResponse> validateUserAsync(string username, string password, RENBEDORData parameters) {
            return base.Channel.validateUserAsync(username, password, parameters);
        }
    }
}
