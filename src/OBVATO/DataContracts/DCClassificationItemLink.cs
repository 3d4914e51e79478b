/*
 * Serialized link that attaches one classification item to an owning record, naming the item and
 * its definition by both string id and integer system id, plus a rank; the actor, client, matter,
 * intervenor and intervenor relation contracts hold lists of it.
 */
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "ClassificationItemLink", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCClassificationItemLink : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "ClassificationItemId", EmitDefaultValue = false)]
        public string ClassificationItemId { get; set; }

        [DataMember(Name = "ClassificationItemSystemId", EmitDefaultValue = false)]
        public int ClassificationItemSystemId { get; set; }

        [DataMember(Name = "ClassificationDefId", EmitDefaultValue = false)]
        public string ClassificationDefId { get; set; }

        [DataMember(Name = "DefinitionSystemId", EmitDefaultValue = false)]
        public int DefinitionSystemId { get; set; }

        /// <summary>
        /// A rank of 0 is not written.
        /// </summary>
        [DataMember(Name = "Rank", EmitDefaultValue = false)]
        public int Rank { get; set; }
    }
}
