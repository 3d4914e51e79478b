/*
 * Names the attributes of an indexed share transaction, from its corporation and parties to its
 * quantities, amounts and linked transaction.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IndexedShareTransactionAttributes
  {
    CorporationId,
    Date,
    /// <summary>
    /// Type d'opération
    /// </summary>
    Operation,
    TransferorId,
    TransferorName,
    AssigneeId,
    AssigneeName,
    Certificat,
    /// <summary>
    /// The obsolete members keep their places, so ShareCategoryName stays at 10; any use of them
    /// raises a compiler warning.
    /// </summary>
    [System.Obsolete] ShareCategoryDebitId,
    [System.Obsolete] ShareCategoryCreditId,
    ShareCategoryName,
    NumberOfShares,
    ConsiderationPerShare,
    TotalAmount,
    TotalAmountPaid,
    CreditedQuantity,
    DebitedQuantity,
    TotalAmountDue,
    ShareCategoryDebitIds,
    ShareCategoryCreditIds,
    LinkedTransactionId,
    LinkedTransactionOperation
  }
}
