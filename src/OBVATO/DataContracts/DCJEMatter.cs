/*
 * Serialized matter in a flat snake_case layout, holding identification, responsibility and
 * language fields, a set of event fields and the list of intervenants. Property names often differ
 * from element names, so lookups by wire name must go through each attribute's Name. Every member
 * drops out of the output when it holds its default, which is null for strings, lists and nullable
 * values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
  [DataContract(Name = "JEMatter", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
  public class DCJEMatter : IDCObject
  {
    [DataMember(Name = "Id", EmitDefaultValue = false)]
    public string Id { get; set; }

    [DataMember(Name = "matter_no", EmitDefaultValue = false)]
    public string Number { get; set; }

    [DataMember(Name = "matter_code", EmitDefaultValue = false)]
    public string Code { get; set; }

    /// <summary>
    /// ClientId is carried as matter_reference, not under a client-named element.
    /// </summary>
    [DataMember(Name = "matter_reference", EmitDefaultValue = false)]
    public string ClientId { get; set; }

    /// <summary>
    /// Lawyer and LawyerPriceCode map to matter_associate_resp_id and matter_associate_resp_rate;
    /// both are strings, so the rate travels as text.
    /// </summary>
    [DataMember(Name = "matter_associate_resp_id", EmitDefaultValue = false)]
    public string Lawyer { get; set; }

    [DataMember(Name = "matter_associate_resp_rate", EmitDefaultValue = false)]
    public string LawyerPriceCode { get; set; }

    [DataMember(Name = "matter_responsible_contact_id", EmitDefaultValue = false)]
    public string AttentionOfId { get; set; }

    [DataMember(Name = "matter_mandate", EmitDefaultValue = false)]
    public string CodeCour { get; set; }

    [DataMember(Name = "matter_subject", EmitDefaultValue = false)]
    public string Description { get; set; }

    [DataMember(Name = "matter_language", EmitDefaultValue = false)]
    public string Language { get; set; }

    /// <summary>
    /// IntervenantStatus here is a string under matter_plaintiff_defender, while DCJEIntervenant
    /// uses the same property name for an int under participant_status.
    /// </summary>
    [DataMember(Name = "matter_plaintiff_defender", EmitDefaultValue = false)]
    public string IntervenantStatus { get; set; }

    [DataMember(Name = "matter_sub_category", EmitDefaultValue = false)]
    public string IntervenantStatus2 { get; set; }

    [DataMember(Name = "matter_code_info", EmitDefaultValue = false)]
    public string EvenementCodeInfo { get; set; }
   
    [DataMember(Name = "matter_type_reclamation", EmitDefaultValue = false)]
    public string EvenementTypeReclamation { get; set; }

    /// <summary>
    /// Dates are nullable, so null is omitted while any set value, including DateTime.MinValue, is
    /// written.
    /// </summary>
    [DataMember(Name = "matter_limitation_date", EmitDefaultValue = false)]
    public DateTime? LimitationDate { get; set; }
    
    [DataMember(Name = "matter_name_of_insured", EmitDefaultValue = false)]
    public string EvenementNomAssure { get; set; }

    [DataMember(Name = "matter_tel_of_insured", EmitDefaultValue = false)]
    public string EvenementTelephoneAssure { get; set; }

    [DataMember(Name = "matter_event_address", EmitDefaultValue = false)]
    public string EvenementAdresse { get; set; }

    [DataMember(Name = "matter_event_date", EmitDefaultValue = false)]
    public DateTime? EvenementDate { get; set; }
    
    [DataMember(Name = "matter_claim_date", EmitDefaultValue = false)]
    public DateTime? EvenementDateReclamation { get; set; }

    [DataMember(Name = "matter_recourse_date", EmitDefaultValue = false)]
    public DateTime? EvenementDateRecours { get; set; }
    
    /// <summary>
    /// Amounts and the percentage are nullable decimals: null is left out, but 0m is written
    /// because it is not the default of decimal?.
    /// </summary>
    [DataMember(Name = "matter_recourse_amount", EmitDefaultValue = false)]
    public decimal? EvenementMontantRecours { get; set; }
    
    [DataMember(Name = "matter_risk_of_loss_percent", EmitDefaultValue = false)]
    public decimal? EvenementRisquePerte { get; set; }
    
    [DataMember(Name = "matter_settlement_amount", EmitDefaultValue = false)]
    public decimal? EvenementMontantReglement { get; set; }
    
    [DataMember(Name = "matter_other_text", EmitDefaultValue = false)]
    public string EvenementUserDefined { get; set; }
    
    [DataMember(Name = "matter_current_instance_name", EmitDefaultValue = false)]
    public string InstanceName { get; set; }

    /// <summary>
    /// The element name here is Intervenants, in the same casing as the property, unlike the
    /// snake_case members above.
    /// </summary>
    [DataMember(Name = "Intervenants", EmitDefaultValue = false)]
    public List<DCJEIntervenant> Intervenants { get; set; }
  }
}
