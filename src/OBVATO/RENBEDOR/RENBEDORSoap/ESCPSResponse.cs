/*
 * Carries the answer to a pre-search call as SOAP-encoded XML: a key, the matched results and any
 * errors, each of which may be null. Each setter stores the value and raises PropertyChanged every
 * time, even when the new value equals the old one.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Answer of a pre-search call: the key to quote in the order that follows and the matching entities, or the errors.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class ESCPSResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RENBEDORError[] errorsField;
        
        private string presearchKeyField;
        
        private RENBEDORData[] resultsField;
        
        /// <summary>
        /// IsNullable makes a null array travel as an explicit nil element, so callers must test
        /// errors and results for null before looping.
        /// </summary>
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
        public string presearchKey {
            get {
                return this.presearchKeyField;
            }
            set {
                this.presearchKeyField = value;
                this.RaisePropertyChanged("presearchKey");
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
        
        /// <summary>
        /// The handler is copied to a local first so that an unsubscribe on another thread between
        /// the null test and the call cannot cause a null reference.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
