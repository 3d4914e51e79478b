/*
 * Serialized classification value, with a localized text and the string id, name and integer
 * system id of the definition it belongs to.
 */
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "ClassificationItem", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCClassificationItem : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "Value", EmitDefaultValue = false)]
        public DCLocalizableString Value { get; set; }

        /// <summary>
        /// Integer ids are dropped from the output when 0, the same as when never set.
        /// </summary>
        [DataMember(Name = "SystemId", EmitDefaultValue = false)]
        public int SystemId { get; set; }

        [DataMember(Name = "DefinitionName", EmitDefaultValue = false)]
        public string DefinitionName { get; set; }

        [DataMember(Name = "DefinitionId", EmitDefaultValue = false)]
        public string DefinitionId { get; set; }

        [DataMember(Name = "DefinitionSystemId", EmitDefaultValue = false)]
        public int DefinitionSystemId { get; set; }
    }
}
