/*
 * Data contract for one phone entry: an IDCObject Id, a type system id, a number and a rank.
 */
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Phone", Namespace = "http://namespace.contracts.example/DataContracts/1/0")]
    public  class DCPhone : IDCObject
    {

        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }
        /// <summary>
        /// EmitDefaultValue false leaves out a value of 0, and a missing member reads back as 0.
        /// </summary>
        [DataMember(Name = "TypeSystemId", EmitDefaultValue = false)]
        public int TypeSystemId { get; set; }
        [DataMember(Name = "Number", EmitDefaultValue = false)]
        public string Number { get; set; }
        /// <summary>
        /// The same rule applies here: a Rank of 0 is not written.
        /// </summary>
        [DataMember(Name = "Rank", EmitDefaultValue = false)]
        public int Rank { get; set; }
    }
}
