namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of an indexed subledger transaction, denormalized with matter and actor data for
  /// reporting.
  /// </summary>
  public enum IndexedSubLedgerTransactionAttributes
  {
    MatterId,
    ActorId,
    /// <summary>
    /// Effective Date of the transaction
    /// </summary>
    Date,
    /// <summary>
    /// Posting number of the transaction
    /// </summary>
    Number,
    /// <summary>
    /// Invoice, Payment, Transfer, etc (GLTransactionType)
    /// </summary>
    Type,
    /// <summary>
    /// Payment mode of the transaction. Cashing, Billing or Both
    /// </summary>
    PaymentMode,
    Billing,
    Cashing,
    /// <summary>
    /// Balance is always zero for billing, negative when there is more cash in than out
    /// </summary>
    Balance,
    Provision,
    ThrustDeposit,
    ThrustWithdrawal,
    /// <summary>
    /// ThrustDeposit - ThrustWithdrawal
    /// </summary>
    ThrustBalance,
    IsPaid,
    Reference,
    CheckNumber,
    /// <summary>
    /// Matter and actor fields below are copies for search and display; MatterId and ActorId remain
    /// the keys.
    /// </summary>
    MatterNumber,
    MatterType,
    MatterIsRestricted,
    ActorName,
    InfoBureauId,
    InfoBureauIdentifiant,
    PricingModeSystemId,
    ClassificationItemIds,
    ClassificationDefIds,
    Description,

    // Other names callers give the same values.
    StandardMatterInfoId = MatterId,
  }
}
