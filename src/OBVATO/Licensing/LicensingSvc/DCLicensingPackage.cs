using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// A package of licensed items with its kind ("Buy", "Rent", "Service", "Demo") and validity.
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCLicensingPackage", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCLicensingPackage
    {
        [DataMember]
        public string PackageType { get; set; }

        [DataMember]
        public DateTime Start { get; set; }

        [DataMember]
        public DateTime Expiration { get; set; }

        [DataMember]
        public List<DCLicensingItem> Data { get; set; }
    }
}
