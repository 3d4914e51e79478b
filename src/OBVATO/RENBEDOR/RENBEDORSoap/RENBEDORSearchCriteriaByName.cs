/*
 * Adds a name and a jurisdiction string to the base criteria; both are optional and are written as
 * nil when null.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Search criteria by corporation name within a jurisdiction.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORSearchCriteriaByName : RENBEDORSearchCriteria {
        
        private string nameField;
        
        private string jurisdictionField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                // The event goes through the base class's RaisePropertyChanged, so listeners
                // subscribe to the base PropertyChanged to see changes of these fields.
                this.RaisePropertyChanged("name");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string jurisdiction {
            get {
                return this.jurisdictionField;
            }
            set {
                this.jurisdictionField = value;
                // Both strings are sent as given; nothing here trims or checks them.
                this.RaisePropertyChanged("jurisdiction");
            }
        }
    }
}
