/*
 * Serialized relation attached to an intervenor, naming one actor by id with its own
 * classification links; null members are omitted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "IntervenorRelation", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCIntervenorRelation : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "ActorId", EmitDefaultValue = false)]
        public string ActorId { get; set; }

        [DataMember(Name = "ClassificationItemLinks", EmitDefaultValue = false)]
        public List<DCClassificationItemLink> Classifications { get; set; }
    }
}
