/*
 * Data contract adding a name and an English name to DCActor.
 */
using System.Runtime.Serialization;


namespace OBVATO.DataContracts
{
   [DataContract(Name = "MoralActor", Namespace = "http://namespace.contracts.example/DataContracts/1/0")]
   public class DCMoralActor : DCActor
   {
      /// <summary>
      /// With no EmitDefaultValue setting, null names are still written.
      /// </summary>
      [DataMember(Name = "Name")]
      public string Name { get; set; }
      [DataMember(Name = "NameEn")]
      public string NameEn { get; set; }
   }
}
