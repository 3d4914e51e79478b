namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Values are explicit, so existing numbers must never change.
  /// </summary>
  public enum PPAInfoAttributes
  {
    /// <summary>
    /// PPA (prélèvement préautorisé)
    /// </summary>
    PPAKind = 0,

    /// <summary>
    /// Matter
    /// </summary>
    MatterId = 1,

    /// <summary>
    /// Start
    /// </summary>
    StartDate = 2,

    /// <summary>
    /// End
    /// </summary>
    EndDate = 3,

    /// <summary>
    /// Amount
    /// </summary>
    Amount = 4,

    /// <summary>
    /// LastDate
    /// </summary>
    LastDate = 5,

    /// <summary>
    /// LastAmount
    /// </summary>
    LastAmount = 6,

    /// <summary>
    /// NextDate
    /// </summary>
    NextDate = 7,

    /// <summary>
    /// NextAmount
    /// </summary>
    NextAmount = 8,

    /// <summary>
    /// Remark
    /// </summary>
    Remark = 9,

    /// <summary>
    /// CryptedInfo
    /// </summary>
    CryptedInfo = 10
  }

  /// <summary>
  /// None is 0 and the others follow, so DirectDeposit is 1 and CreditCard is 2.
  /// </summary>
  public enum PPAKindType
  {
    /// <summary>
    /// Other
    /// </summary>
    None = 0,
    /// <summary>
    /// Virement Bancaire Direct
    /// </summary>
    DirectDeposit,
    /// <summary>
    /// Carte Credit
    /// </summary>
    CreditCard
  }
}
