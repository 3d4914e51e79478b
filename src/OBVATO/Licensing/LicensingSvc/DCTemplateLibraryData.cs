using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// The template libraries offered to a client.
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCTemplateLibraryData", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCTemplateLibraryData
    {
        [DataMember]
        public System.Collections.Generic.List<DCTemplateLibrary> Libraries { get; set; }
    }
}
