/*
 * Holds the answer of a simple call: an optional errors array and an optional status number, both
 * filled by the SOAP serializer. Each setter stores the value and then raises PropertyChanged with
 * the property name.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Answer of the user validation call; status 1 is success.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORSimpleResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// May be null when no errors element comes back.
        /// </summary>
        private RENBEDORError[] errorsField;
        
        /// <summary>
        /// Null when the answer carries a nil status; a comparison such as status == 1 is false for
        /// null, so a missing status counts as not successful.
        /// </summary>
        private System.Nullable<int> statusField;
        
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
        public System.Nullable<int> status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
                this.RaisePropertyChanged("status");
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
}
