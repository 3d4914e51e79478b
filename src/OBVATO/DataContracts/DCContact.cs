/*
 * Serialized contact relation between two actors, identified by ActorId and ActorOfId, with a
 * localized role and a validity period.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Contact", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCContact : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// ActorId is written even when null, because EmitDefaultValue is not turned off for it.
        /// </summary>
        [DataMember(Name = "ActorId")]
        public string ActorId { get; set; }

        [DataMember(Name = "ActorOfId", EmitDefaultValue = false)]
        public string ActorOfId { get; set; }

        [DataMember(Name = "StartDate", EmitDefaultValue = false)]
        public DateTime? Start { get; set; }

        [DataMember(Name = "EndDate", EmitDefaultValue = false)]
        public DateTime? End { get; set; }

        [DataMember(Name = "Role", EmitDefaultValue = false)]
        public DCLocalizableString Role { get; set; }

    }
}
