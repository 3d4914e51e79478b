using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// One licensed code of a package and its count (users, size, id...).
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCLicensingItem", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCLicensingItem
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public int Count { get; set; }
    }
}
