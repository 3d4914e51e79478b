/*
 * Names the invoice, trust withdrawal, amount and active flag of their link.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoiceTrustWithdrawalAttributes
  {
    InvoiceId,
    WithdrawalId,
    Amount,
    IsActive
  }
}
