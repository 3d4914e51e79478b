namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a phone number.
  /// </summary>
  public enum PhoneAttributes
  {
    /// <summary>
    /// If of actor (Moral or Physical)
    /// </summary>
    ActorId,
    /// <summary>
    /// If of address
    /// </summary>
    AddressId,
    /// <summary>
    /// Type of phone number (physical_phone_type or moral_phone_type)
    /// </summary>
    TypeId,
    /// <summary>
    /// Phone number
    /// </summary>
    Number,
    /// <summary>
    /// ParentId of a phone record.
    /// </summary>
    ParentId,
    /// <summary>
    /// Confidential phone number
    /// </summary>
    IsConfidential
  }
}
