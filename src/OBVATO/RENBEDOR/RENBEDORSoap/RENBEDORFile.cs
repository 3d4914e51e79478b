/*
 * Holds two SOAP-serialized strings, the file content and its name, and each setter stores the
 * value and then raises PropertyChanged with that property's name, so bound listeners see every
 * assignment.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// A result file of an order; the content comes as base64 text.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORFile : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string fileField;
        
        private string fileNameField;
        
        /// <summary>
        /// IsNullable lets a null value serialize as an explicit nil element.
        /// </summary>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string file {
            get {
                return this.fileField;
            }
            set {
                // The event is raised even when the new value equals the old one, since no
                // comparison is made.
                this.fileField = value;
                this.RaisePropertyChanged("file");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string fileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
                this.RaisePropertyChanged("fileName");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
