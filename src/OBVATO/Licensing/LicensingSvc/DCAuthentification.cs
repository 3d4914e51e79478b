using System.Runtime.Serialization;

namespace OBVATO.Licensing.LicensingSvc
{
    /// <summary>
    /// Credentials sent with every licensing call: the client account, its password and the application id.
    /// Data contract of the licensing web service (outside code), written from its callers.
    /// </summary>
    [DataContract(Name = "DCAuthentification", Namespace = "http://schemas.datacontract.org/2004/07/OBVATO.Web")]
    public class DCAuthentification
    {
        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string ApplicationID { get; set; }

        /// <summary>
        /// Licence id of the account, returned when an account is created.
        /// </summary>
        [DataMember]
        public int ExternalId { get; set; }
    }
}
