/*
 * Holds one form or result of the service as two arrays, nested blocks and loose values, both
 * serialized as SOAP-encoded XML. The same shape appears in ESCPSResponse.results, and each
 * RENBEDORGroup can itself hold further groups. Setters raise PropertyChanged on every assignment.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// A form or a result of the service: its blocks and its loose values.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RENBEDORGroup[] groupsField;
        
        private RENBEDORValue[] valuesField;
        
        /// <summary>
        /// Either array may be null, since IsNullable sends a null as an explicit nil element
        /// rather than an empty array.
        /// </summary>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public RENBEDORGroup[] groups {
            get {
                return this.groupsField;
            }
            set {
                this.groupsField = value;
                this.RaisePropertyChanged("groups");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public RENBEDORValue[] values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
                this.RaisePropertyChanged("values");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The local copy keeps the null test and the call on the same handler.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
