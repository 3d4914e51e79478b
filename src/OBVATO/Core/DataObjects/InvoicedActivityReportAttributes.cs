/*
 * Names the report columns for invoiced activities, grouped by activity and employee, office,
 * matter and parties, definition, times, fee, invoice, amounts and state.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoicedActivityReportAttributes
  {
    ActivityId,
    TimeEntryId,
    EmployeeId,
    EmployeeName,

    InfoBureauId,
    InfoBureauIdentifiant,

    MatterId,
    MatterNumber,
    MatterDescription,
    MatterType,
    PricingMode,

    ERCActorName,
    ERCActorId,
    ERDActorName,
    ERDActorId,
    ClientName,

    DefinitionId,
    DefinitionCode,
    DefinitionCodeType,
    DefinitionColor,
    DefinitionTaxGroup,
    Description,

    ElapsedTime,
    OccurredOn,
    EndTime,

    FeeId,
    FeeCode,
    FeeRate,

    Billable,

    InvoiceId,
    InvoiceDate,
    InvoiceNumber,
    InvoicePriceMode,
    InvoiceType,

    TecDate,

    IsLegalFees,
    IsOutlay,
    Quantity,
    UnitPrice,
    Outlay,
    FeeBillableHourly,
    FeeBillableFixed,
    TimeBillable,
    TimeNonBillable,
    TimePB,

    ComputedAmount,
    State,

    UniqueCombinedId,

    MatterClassificationItemIds,
    MatterClassificationDefIds,

    /// <summary>
    /// MatterState is the last member, with value 50. Blank lines between groups do not affect
    /// numbering, so add new members at the end to keep the existing values.
    /// </summary>
    MatterState
  }
}
