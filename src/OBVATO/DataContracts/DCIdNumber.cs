/*
 * Serialized identification number: a string value tagged with the integer system id of its
 * definition, which is left out of the output when 0.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "IdNumber", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCIdNumber : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "Value", EmitDefaultValue = false)]
        public String Value { get; set; }

        [DataMember(Name = "DefinitionSystemId", EmitDefaultValue = false)]
        public Int32 DefinitionSystemId { get; set; }
    }
}
