/*
 * Data contract extending DCActor for a physical actor, with names, gender, title system id and a
 * linked company actor id.
 */
using System.Runtime.Serialization;


namespace OBVATO.DataContracts
{
   [DataContract(Name = "PhysicalActor", Namespace = "http://namespace.contracts.example/DataContracts/1/0")]
    public class DCPhysicalActor : DCActor
    {
        [DataMember(Name = "FirstName", EmitDefaultValue = false)]
        public string FirstName { get; set; }

        [DataMember(Name = "LastName", EmitDefaultValue = false)]
        public string LastName { get; set; }

        /// <summary>
        /// Male is the enum's default value, so EmitDefaultValue false leaves it out, and a missing
        /// Gender reads back as Male.
        /// </summary>
        [DataMember(Name = "Gender", EmitDefaultValue = false)]
        public Gender_1 Gender { get; set; }

        [DataMember(Name = "TitleSystemId", EmitDefaultValue = false)]
        public int TitleSystemId { get; set; }


        [DataMember(Name = "CompanyActorId", EmitDefaultValue = false)]
        public string CompanyActorId { get; set; }

    }
}
