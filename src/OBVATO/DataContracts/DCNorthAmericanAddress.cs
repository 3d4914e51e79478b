/*
 * Data contract extending DCAddress with a civic address, city, postal code and division code, all
 * strings.
 */
using System.Runtime.Serialization;


namespace OBVATO.DataContracts
{
   [DataContract(Name = "NorthAmericanAddress", Namespace = "http://namespace.contracts.example/DataContracts/1/0")]
   public class DCNorthAmericanAddress : DCAddress
   {
      /// <summary>
      /// These members keep default emission, so null fields still appear.
      /// </summary>
      [DataMember(Name = "CivicAddress")]
      public string CivicAddress { get; set; }
      [DataMember(Name = "City")]
      public string City { get; set; }
      [DataMember(Name = "PostalCode")]
      public string PostalCode { get; set; }
      [DataMember(Name = "DivisionCode")]
      public string DivisionCode { get; set; }
   }
}
