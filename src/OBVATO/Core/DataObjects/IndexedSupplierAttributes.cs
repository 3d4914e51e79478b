namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of an indexed supplier; Start and End filter the query, while ActorStart and
  /// ActorEnd hold the supplier's own lifetime.
  /// </summary>
  public enum IndexedSupplierAttributes
  {
    Number,
    /// <summary>
    /// Lifetime Start of Filter Applied
    /// </summary>
    Start,
    /// <summary>
    /// Lifetime End of Filter Applied
    /// </summary>
    End,
    ActorId,
    /// <summary>
    /// Moral or Physical
    /// </summary>
    ActorType,
    ActorGender,
    /// <summary>
    /// Suuplier Lifetime Start
    /// </summary>
    ActorStart,
    /// <summary>
    /// Suuplier Lifetime End
    /// </summary>
    ActorEnd,
    ActorName,
    ActorIsLawyer,
    Address,
    City,
    ClassificationDefIds,
    ClassificationItemIds,
    AttentionActorId,
    AttentionActorName,
    GLAccountId,
    GLAccountNumber,
    ActorIsRestricted
  }
}
