/*
 * Carries one error returned by the service as a code and a message, both plain strings that may
 * be null. ESCPSResponse holds an array of these, and setters raise PropertyChanged on every
 * assignment, changed or not.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// One error reported by the service.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORError : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string codeField;
        
        private string messageField;
        
        /// <summary>
        /// Kept as a string, so a numeric-looking code is not parsed or range-checked here.
        /// </summary>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
                this.RaisePropertyChanged("code");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
                this.RaisePropertyChanged("message");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Reading the event once into a local avoids a null reference if the last handler is
        /// removed between the test and the call.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
