using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// Licensing answer for a client: its packages and the descriptions of the codes they hold.
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCLicensingData", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCLicensingData
    {
        [DataMember]
        public List<DCLicensingPackage> Packages { get; set; }

        [DataMember]
        public List<DCLicensingItemDescription> Descriptions { get; set; }
    }
}
