/*
 * Serialized keyword: a string value in an integer group, where a GroupId of 0 is omitted but a
 * null Value is still written.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Keyword", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCKeyword : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "GroupId", EmitDefaultValue = false)]
        public Int32 GroupId { get; set; }

        [DataMember(Name = "Value")]
        public String Value { get; set; }
    }
}
