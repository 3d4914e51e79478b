namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Start and End of the validity period of a record.
  /// </summary>
  public enum LifetimeAttributes
  {
    /// <summary>
    /// Lifetime Start
    /// </summary>
    Start,
    /// <summary>
    /// Lifetime End
    /// </summary>
    End,

    // The other names that callers give these attributes.
    OpenDate = Start, ValidityStart = Start, StartsAt = Start, START_DATE = Start,
    Matter_CloseDate = End, CloseDate = End, EndDate = End, ValidityEnd = End, EndsAt = End, END_DATE = End,
    Status = End, IsActive = End,
  }
}
