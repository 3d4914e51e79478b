/*
 * Names the report columns for invoice trust withdrawals, grouped as invoice and office, matter,
 * ERD/ERC actors, amount, withdrawal and pricing details.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InvoiceTrustWithdrawalReportAttributes
  {
    ModifiedOn,
    
    InvoiceId,
    InvoiceDate,
    InvoiceNumber,
    InvoiceAmount,
    InfoBureauId,
    InfoBureauIdentifiant,
    
    MatterNumber,
    MatterId,
    MatterType,

    ERDActorId,
    ERDActorName,
    ERCActorId,
    
    Amount,
    IsActive,
    
    WithdrawalId,
    WithdrawalNumber,

    PricingMode,
    Client,
    Description
  }
}
