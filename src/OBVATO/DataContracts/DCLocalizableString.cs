/*
 * Serialized text holding ValueFR and ValueEN, written as elements FR and EN; either one is
 * omitted when null, so a reader must handle one being absent.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "LocalizableString", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCLocalizableString : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "FR", EmitDefaultValue = false)]
        public String ValueFR { get; set; }

        [DataMember(Name = "EN", EmitDefaultValue = false)]
        public String ValueEN { get; set; }        
    }
}
