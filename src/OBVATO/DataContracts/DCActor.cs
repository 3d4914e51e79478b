/*
 * Defines the abstract serialized shape shared by actor records: identity, language, contact
 * details, classifications, free-form data and a validity period. Addresses travel as two typed
 * lists, and a property that is not serialized merges them for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
  /// <summary>
  /// The KnownType entries let the serializer accept the two concrete actor subclasses wherever
  /// DCActor is declared. A new subclass must be added here, or serializing it through a base-typed
  /// member fails.
  /// </summary>
  [DataContract(Name = "Actor", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
  [KnownType(typeof(DCPhysicalActor))]
  [KnownType(typeof(DCMoralActor))]
  public abstract class DCActor : IDCObject
  {
    [DataMember(Name = "Id", EmitDefaultValue = false)]
    public String Id { get; set; }

    [DataMember(Name = "Language", EmitDefaultValue = false)]
    public String Language { get; set; }

    [DataMember(Name = "NAAddresses", EmitDefaultValue = false)]
    public List<DCNorthAmericanAddress> NAAddresses { get; set; }

    [DataMember(Name = "IntAddresses", EmitDefaultValue = false)]
    public List<DCInternationalAddress> IntAddresses { get; set; }

    [IgnoreDataMember]
    public List<DCAddress> Addresses
    {
      // Treats a null list as empty, then builds a new list with international addresses first and
      // North American ones after. With one international and two North American entries the
      // result has three items, the international one at index 0. Adding to the returned list
      // changes neither source list.
      get
      {
        var naAddr = this.NAAddresses ?? new List<DCNorthAmericanAddress>();
        var intAddr = this.IntAddresses ?? new List<DCInternationalAddress>();
        return intAddr.Cast<DCAddress>().Concat(naAddr.Cast<DCAddress>()).ToList();
      }
    }

    [DataMember(Name = "Phones", EmitDefaultValue = false)]
    public List<DCPhone> Phones { get; set; }

    [DataMember(Name = "Emails", EmitDefaultValue = false)]
    public List<DCEmail> Emails { get; set; }

    [DataMember(Name = "ClassificationItemLinks", EmitDefaultValue = false)]
    public List<DCClassificationItemLink> Classifications { get; set; }

    [DataMember(Name = "Properties", EmitDefaultValue = false)]
    public List<DCProperty> Properties { get; set; }

    [DataMember(Name = "Notes", EmitDefaultValue = false)]
    public List<DCNote> Notes { get; set; }

    [DataMember(Name = "Keywords", EmitDefaultValue = false)]
    public List<DCKeyword> Keywords { get; set; }

    [DataMember(Name = "IdNumbers", EmitDefaultValue = false)]
    public List<DCIdNumber> IdNumbers { get; set; }

    [DataMember(Name = "StartDate", EmitDefaultValue = false)]
    public DateTime? Start { get; set; }

    [DataMember(Name = "EndDate", EmitDefaultValue = false)]
    public DateTime? End { get; set; }
  }
}
