using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// Description of a licensing code; an access type is a code with IsAccessType set and its
    /// permissions as JSON in AccessTypeDefinition.
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCLicensingItemDescription", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCLicensingItemDescription
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Description_English { get; set; }

        [DataMember]
        public string Description_French { get; set; }

        [DataMember]
        public int Order { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public bool IsAccessType { get; set; }

        [DataMember]
        public bool LimitAccessCreation { get; set; }

        [DataMember]
        public string AccessTypeDefinition { get; set; }
    }
}
