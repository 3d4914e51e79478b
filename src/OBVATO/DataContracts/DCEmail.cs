/*
 * Serialized email entry with its address text, an integer type system id and a rank; 0 in either
 * integer is not written and reads back as 0.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Email", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCEmail : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "Address", EmitDefaultValue = false)]
        public String Address { get; set; }

        [DataMember(Name = "TypeSystemId", EmitDefaultValue = false)]
        public Int32 TypeSystemId { get; set; }

        [DataMember(Name = "Rank", EmitDefaultValue = false)]
        public Int32 Rank { get; set; }
    }
}
