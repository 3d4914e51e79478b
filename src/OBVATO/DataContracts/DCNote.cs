/*
 * Serialized note with a date and text; Date keeps EmitDefaultValue on, so a null date is still
 * written as a nil element.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Note", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCNote : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "Date")]
        public DateTime? Date { get; set; }

        [DataMember(Name = "Value", EmitDefaultValue = false)]
        public string Value { get; set; }
    }
}
