/*
 * Stores one name and value pair of the service's data as strings, with an optional instance
 * number. The value is always text, so callers convert numbers or dates themselves; each setter
 * raises PropertyChanged with the property name.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// One named value of the service's forms and results; repeated names are told apart by their instance number.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORValue : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Nullable so that a value sent without an instance number stays null instead of looking
        /// like instance 0.
        /// </summary>
        private System.Nullable<int> instanceField;
        
        private string nameField;
        
        private string valueField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
                this.RaisePropertyChanged("instance");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        /// <summary>
        /// A property may be named value because value is only a contextual keyword inside setters.
        /// </summary>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string value {
            get {
                return this.valueField;
            }
            set {
                // Here the bare value is the setter's implicit parameter; the property itself
                // would be this.value.
                this.valueField = value;
                this.RaisePropertyChanged("value");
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
