/*
 * Names the report columns for invoice drafts, grouped as dates, matter, ERD/ERC actors, totals,
 * description and status.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoiceDraftReportAttributes
  {
    ModifiedOn,
    InvoiceDate,

    MatterNumber,
    MatterId,
    MatterType,

    ERDActorId,
    ERCActorId,

    SubTotal,
    Total,
    PricingMode,
    Client,

    Description,

    StatusId,
    StatusName
  }
}
