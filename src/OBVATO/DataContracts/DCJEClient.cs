/*
 * Data contract for a client record serialized with DataContractSerializer. Its properties map to
 * short wire names such as cl_no, and its Id meets IDCObject.
 */
using System.Runtime.Serialization;


namespace OBVATO.DataContracts
{
   [DataContract(Name = "JEClient", Namespace = "http://namespace.contracts.example/DataContracts/1/0")]
   public class DCJEClient : IDCObject
    {
      [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

      [DataMember(Name = "cl_no", EmitDefaultValue = false)]
        public string ClientNumber { get; set; }

      [DataMember(Name = "cl_actor_id", EmitDefaultValue = false)]
        public string ActorId { get; set; }

      /// <summary>
      /// Nullable, so only null is left out. A value of 0 is still written, unlike a plain int with
      /// EmitDefaultValue false.
      /// </summary>
      [DataMember(Name = "cl_address_default", EmitDefaultValue = false)]
        public int? AdrCorrespondance { get; set; }


      [DataMember(Name = "cl_attention_id", EmitDefaultValue = false)]
        public string AttentionActorId { get; set; }

      [DataMember(Name = "cl_associate_resp_id", EmitDefaultValue = false)]
        public string AssocieCode { get; set; }


    }
}
