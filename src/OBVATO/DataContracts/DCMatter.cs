/*
 * Serialized matter holding an integer type plus a string type key, a number, description and
 * language, its intervenors, classification links and a MetaData string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Matter", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCMatter : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// A MatterType of 0 is not written and reads back as 0, the same as unset.
        /// </summary>
        [DataMember(Name = "MatterType", EmitDefaultValue = false)]
        public int MatterType { get; set; }

        [DataMember(Name = "MatterTypeKey", EmitDefaultValue = false)]
        public string MatterTypeKey { get; set; }

        [DataMember(Name = "Number", EmitDefaultValue = false)]
        public string Number { get; set; }

        [DataMember(Name = "Description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "Language", EmitDefaultValue = false)]
        public string Language { get; set; }

        /// <summary>
        /// This contract nests intervenors as DCIntervenor with classification links, while
        /// DCJEMatter carries a separate DCJEIntervenant list in its flat layout.
        /// </summary>
        [DataMember(Name = "Intervenors", EmitDefaultValue = false)]
        public List<DCIntervenor> Intervenors { get; set; }

        [DataMember(Name = "ClassificationItemLinks", EmitDefaultValue = false)]
        public List<DCClassificationItemLink> Classifications { get; set; }

        [DataMember(Name = "MetaData", EmitDefaultValue = false)]
        public string MetaData { get; set; }
    }
}
