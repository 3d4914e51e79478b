/*
 * Carries a person's name for a search criteria in the SOAP exchange and reports changes through
 * PropertyChanged, which RaisePropertyChanged raises by property name.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Name of a person in a search criteria.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORIndividualName : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // The handler is copied to a local first, so a listener removed on another thread
            // between the null check and the call cannot cause a null reference.
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
