namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Backed by int; each member's numeric value is its position, so new members go at the end.
  /// </summary>
  public enum IntegrityEntity : int
  {
    /// <summary>
    /// Storage for sensitive information that has been deleted. 
    /// </summary>
    DeletedData
  }
}
