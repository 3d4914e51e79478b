/*
 * Data contract enum of two genders, serialized by member name in the shared namespace.
 */
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Gender_1", Namespace = "http://namespace.contracts.example/DataContracts/1/0")]
    public enum Gender_1
    {
        [EnumMember]
        Male,
        [EnumMember]
        Female
    }

}
