namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a matter; client and worker roles are stored as intervenors and employees, not
  /// in this list.
  /// </summary>
  public enum MatterAttributes
  {
    ClientId,
    Number,
    Description,
    Type,
    ParentId,
    InfoBureauId,
    Language,
    IsRestricted,
    LastAccountStatementNotice,
    MatterStateClassificationId,
    MatterTypeClassificationId,
    // ERC Attributes are Intervenors
    // First ERD is an Intervenor with property IsAdverseParty = false
    // Other ERDs are Intervenors with a Property IsAdverseParty = true
    // Workers are employees
    PricingModeSystemId,
    FixedPriceAmount,
    IsExternal,
    JurisMandatId,
    RestrictFeeImposition,
    MatterNumberExpression,
    PreviousInstanceId,
    PreviousTypeClassificationId,
    RestrictedFeatureSystemIds,

    // Other names callers give the same columns.
    MatterCode = Number,
  }
}
