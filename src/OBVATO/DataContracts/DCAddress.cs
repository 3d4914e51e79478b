/*
 * Abstract base for serialized addresses, holding the fields both address kinds share; the two
 * KnownType entries let either subclass be carried where DCAddress is declared.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Address", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    [KnownType(typeof(DCInternationalAddress))]
    [KnownType(typeof(DCNorthAmericanAddress))]
    public abstract class DCAddress : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public String Id { get; set; }

        [DataMember(Name = "Country", EmitDefaultValue = false)]
        public String Country { get; set; }

        /// <summary>
        /// With EmitDefaultValue off, a TypeSystemId or Rank of 0 is left out of the output and
        /// reads back as 0, so zero cannot be told apart from unset.
        /// </summary>
        [DataMember(Name = "TypeSystemId", EmitDefaultValue = false)]
        public Int32 TypeSystemId { get; set; }

        [DataMember(Name = "StartDate", EmitDefaultValue = false)]
        public Nullable<DateTime> Start { get; set; }

        [DataMember(Name = "EndDate", EmitDefaultValue = false)]
        public Nullable<DateTime> End { get; set; }

        [DataMember(Name = "Rank", EmitDefaultValue = false)]
        public Int32 Rank { get; set; }
    }
}
