/*
 * Serialized name and value pair of strings, tagged with the integer system id of its definition;
 * null strings and a system id of 0 are left out of the output.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Property", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCProperty : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "Name", EmitDefaultValue = false)]
        public String Name { get; set; }

        [DataMember(Name = "Value", EmitDefaultValue = false)]
        public String Value { get; set; }

        [DataMember(Name = "DefinitionSystemId", EmitDefaultValue = false)]
        public Int32 DefinitionSystemId { get; set; }
    }
}
