/*
 * Models one named block of a service form or result, which can hold values and further blocks to
 * any depth, all serialized as SOAP-encoded XML. Code walking a tree of these must handle a null
 * groups or values array at every level, because each is nullable. The instance number tells apart
 * repeated blocks with the same name. Setters raise PropertyChanged on every assignment.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// A named block of values (and sub-blocks) of a form or result; repeated blocks are told apart by their instance number.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORGroup : object, System.ComponentModel.INotifyPropertyChanged {
        
        private RENBEDORGroup[] groupsField;
        
        /// <summary>
        /// Nullable, so a block sent without an instance reads back as null rather than 0, and code
        /// must not treat the two as the same.
        /// </summary>
        private System.Nullable<int> instanceField;
        
        private string nameField;
        
        private RENBEDORValue[] valuesField;
        
        /// <summary>
        /// Recursive: the array holds the same type, so a block's children may have children of
        /// their own.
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
        public System.Nullable<int> instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
                this.RaisePropertyChanged("instance");
            }
        }
        
        /// <summary>
        /// The name may be null too; nothing here forces it to be unique among sibling blocks.
        /// </summary>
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
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
