/*
 * Serialized intervenor, as held in a matter's Intervenors list: an actor id, classification
 * links, related actors, an adverse-party flag and a reference number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Intervenor", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCIntervenor : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "ActorId", EmitDefaultValue = false)]
        public string ActorId { get; set; }

        [DataMember(Name = "ClassificationItemLinks", EmitDefaultValue = false)]
        public List<DCClassificationItemLink> Classifications { get; set; }

        /// <summary>
        /// Each relation names another actor and carries its own classification links.
        /// </summary>
        [DataMember(Name = "Relations", EmitDefaultValue = false)]
        public List<DCIntervenorRelation> Relations { get; set; }

        /// <summary>
        /// False is not written, so only adverse parties carry this element.
        /// </summary>
        [DataMember(Name = "IsAdverseParty", EmitDefaultValue = false)]
        public Boolean IsAdverseParty { get; set; }

        [DataMember(Name = "RefNumber", EmitDefaultValue = false)]
        public string RefNumber { get; set; }

    }
}
