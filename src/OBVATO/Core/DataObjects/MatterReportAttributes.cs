/*
 * Names the report columns for matters: type and office, number and parties, responsible, state,
 * classifications, lifetime, restriction, pricing, form, assignees, court and conflict flags.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MatterReportAttributes
  {
    Type,
    TypeSystemId,
    InfoBureauId,
    Number,
    ClientActorId,
    ERCActorId,
    ERCActorName,
    Description,
    ResponsibleId,
    MatterState,
    ClassificationDefIds,
    ClassificationItemIds,
    Start,
    End,
    IsRestricted,
    PricingMode,
    MatterFormId,
    AssigneeIds,
    JurisMandatId,
    MatterTypeRestrictionIds,
    CourtNumber,
    ClientName,
    ResponsibleName,
    InfoBureauIdentifiant,
    SearchWordResults,
    Color,
    Box,
    Filling,
    HasConflict,
    HasConflictToValidate
  }
}
