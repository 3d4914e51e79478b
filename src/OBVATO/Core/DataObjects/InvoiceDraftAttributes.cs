/*
 * Names an invoice draft's attributes: matter, date, amounts, invoice data and status.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoiceDraftAttributes
  {
    MatterId,
    InvoiceDate,
    Amount,
    SubTotal,
    Total,
    InvoiceData,
    StatusId
  }
}
