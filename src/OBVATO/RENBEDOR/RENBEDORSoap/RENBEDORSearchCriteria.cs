/*
 * Serves as the common base that order calls declare for their criteria, while the actual object
 * is one of the six derived kinds. The SoapInclude list lets the serializer write and read those
 * derived types through a base-typed member, so a new kind must be listed there too, or
 * serializing it fails.
 */
namespace OBVATO.RENBEDOR.RENBEDORSoap {
    /// <summary>
    /// Base of the search criteria that the order service takes; the service tells the kinds apart by their encoded type.
    /// </summary>
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RENBEDORSearchCriteriaByAddress))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RENBEDORSearchCriteriaByRegistrationNumber))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RENBEDORSearchCriteriaByVinSerial))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RENBEDORSearchCriteriaByIndividualName))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RENBEDORSearchCriteriaByNumber))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RENBEDORSearchCriteriaByName))]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://beans.soap.eservicecorp.ca")]
    public partial class RENBEDORSearchCriteria : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Protected so that the setters of the derived criteria raise the event declared here.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
