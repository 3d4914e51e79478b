/*
 * Serialized intervenor in the flat snake_case form used inside DCJEMatter. Element names differ
 * from property names, so the Name in each attribute, not the property name, is what appears on
 * the wire.
 */
using System;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
  [DataContract(Name = "JEIntervenant", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
  public class DCJEIntervenant : IDCObject
  {
    [DataMember(Name = "Id", EmitDefaultValue = false)]
    public string Id { get; set; }

    [DataMember(Name = "actor_id", EmitDefaultValue = false)]
    public string ActorId { get; set; }

    /// <summary>
    /// IsPartieAdverse is written as is_adverse_party, and like IsClient it is left out when false.
    /// </summary>
    [DataMember(Name = "is_adverse_party", EmitDefaultValue = false)]
    public Boolean IsPartieAdverse { get; set; }

    [DataMember(Name = "is_client", EmitDefaultValue = false)]
    public Boolean IsClient { get; set; }

    [DataMember(Name = "ref_no", EmitDefaultValue = false)]
    public string RefNo { get; set; }

    /// <summary>
    /// The integer members participant_status and participant_address_default are dropped when 0.
    /// </summary>
    [DataMember(Name = "participant_status", EmitDefaultValue = false)]
    public int IntervenantStatus { get; set; }

    [DataMember(Name = "participant_code1", EmitDefaultValue = false)]
    public string Code1 { get; set; }

    [DataMember(Name = "participant_code2", EmitDefaultValue = false)]
    public string Code2 { get; set; }

    [DataMember(Name = "participant_code3", EmitDefaultValue = false)]
    public string Code3 { get; set; }

    [DataMember(Name = "participant_address_default", EmitDefaultValue = false)]
    public int AdrCorrespondance { get; set; }

    /// <summary>
    /// rep_id maps to AttorneyId and legal_contact_id to AttorneyCabinetId; renaming a property
    /// keeps the wire name, while changing the attribute Name changes it.
    /// </summary>
    [DataMember(Name = "rep_id", EmitDefaultValue = false)]
    public string AttorneyId { get; set; }

    [DataMember(Name = "file_no", EmitDefaultValue = false)]
    public string FileNumber { get; set; }

    [DataMember(Name = "legal_contact_id", EmitDefaultValue = false)]
    public string AttorneyCabinetId { get; set; }
  }
}
