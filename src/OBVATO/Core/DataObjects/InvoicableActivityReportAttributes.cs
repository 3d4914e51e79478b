/*
 * Names the report columns for invoicable activities: matter and office, activity definition,
 * amounts and tax flags, fee level, state, classifications, and assigned or employee actors.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoicableActivityReportAttributes
  {
    Description,
    StartTime,
    TecDate,
    MatterId,
    MatterType,
    MatterNumber,
    MatterDescription,
    InfoBureauId,
    InfoBureauIdentifiant,
    DefinitionCode,
    CodeColor,
    InvoicableAmount,
    IsTPS,
    IsTVQ,
    IsImmutable,
    AssigneeActorIds,
    IsOutlay,
    IsLegalFee,
    FeeLevel,
    TimeTableTemplateId,
    State,
    DefinitionId,
    TaxGroupTypeId,
    ClassificationItemIds,
    ClassificationDefIds,
    TecAssignee,
    TecEmployee,
    EmployeeActorIds
  }
}
