namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Backed by int; each member's numeric value is its position.
  /// </summary>
  public enum JurisMandatEntity : int
  {
    /// <summary>
    /// Store file per court
    /// </summary>
    AttributionLog
  }
}
