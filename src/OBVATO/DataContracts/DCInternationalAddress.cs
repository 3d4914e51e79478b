/*
 * Concrete address adding three free-text lines to the shared fields inherited from DCAddress; the
 * serializer writes the base members before these.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "InternationalAddress", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCInternationalAddress : DCAddress
    {
        [DataMember(Name = "FirstLine", EmitDefaultValue = false)]
        public String FirstLine { get; set; }

        [DataMember(Name = "SecondLine", EmitDefaultValue = false)]
        public String SecondLine { get; set; }

        [DataMember(Name = "ThirdLine", EmitDefaultValue = false)]
        public String ThirdLine { get; set; }
    }
}
