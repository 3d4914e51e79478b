/*
 * Holds what an order call returns, filled by the SOAP serializer from the service's answer.
 * Number, status, results and errors are all optional, so each may be null after deserialization
 * and must be checked before use. Setters raise PropertyChanged with the property's name after
 * storing.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Answer of an order call: the order number, its status and its results, or the errors.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// May be null when the answer carries no errors element; check it before iterating.
        /// </summary>
        private RENBEDORError[] errorsField;
        
        private string orderNumberField;
        
        /// <summary>
        /// A nil status in the answer leaves this null, which is distinct from a status of 0.
        /// </summary>
        private System.Nullable<int> orderStatusField;
        
        /// <summary>
        /// Same element type as RENBEDORPreSearch.data, so results arrive in the same RENBEDORData
        /// form that requests send.
        /// </summary>
        private RENBEDORData[] resultsField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public RENBEDORError[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
                this.RaisePropertyChanged("errors");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string orderNumber {
            get {
                return this.orderNumberField;
            }
            set {
                this.orderNumberField = value;
                this.RaisePropertyChanged("orderNumber");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> orderStatus {
            get {
                return this.orderStatusField;
            }
            set {
                this.orderStatusField = value;
                this.RaisePropertyChanged("orderStatus");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public RENBEDORData[] results {
            get {
                return this.resultsField;
            }
            set {
                this.resultsField = value;
                this.RaisePropertyChanged("results");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            // Only listeners present at the copy are called; the local copy keeps a concurrent
            // unsubscribe from causing a null reference.
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
