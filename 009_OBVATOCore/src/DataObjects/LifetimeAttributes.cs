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
    End
  }
}
