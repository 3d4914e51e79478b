/*
 * Holds the pre-search part of an order as a SOAP-encoded bean: a data array, a key string and two
 * optional numbers. Each setter stores its value and then raises PropertyChanged with the
 * property's own name, so bound views and listeners follow every assignment.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Pre-search data sent with an order: the pre-search key, its type and the selected entity.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORPreSearch : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RENBEDORData[] dataField;
        
        private string presearchKeyField;
        
        /// <summary>
        /// Nullable so that an absent type stays null instead of defaulting to 0.
        /// </summary>
        private System.Nullable<int> presearchTypeField;
        
        private System.Nullable<int> selectedElementField;
        
        /// <summary>
        /// With IsNullable set, a null array is written as an element marked nil rather than
        /// dropped; the same holds for the other members.
        /// </summary>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public RENBEDORData[] data {
            get {
                return this.dataField;
            }
            set {
                // No equality check is made, so assigning the same value again still raises the
                // event.
                this.dataField = value;
                this.RaisePropertyChanged("data");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string presearchKey {
            get {
                return this.presearchKeyField;
            }
            set {
                this.presearchKeyField = value;
                // The string must match the property name exactly; renaming the property without
                // it would send listeners a name that matches nothing.
                this.RaisePropertyChanged("presearchKey");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> presearchType {
            get {
                return this.presearchTypeField;
            }
            set {
                this.presearchTypeField = value;
                this.RaisePropertyChanged("presearchType");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> selectedElement {
            get {
                return this.selectedElementField;
            }
            set {
                this.selectedElementField = value;
                this.RaisePropertyChanged("selectedElement");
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
