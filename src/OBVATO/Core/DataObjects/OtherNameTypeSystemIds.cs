namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Enumeration quick access class
  /// </summary>
  public static class OtherNameTypeSystemIds
  {
    /// <summary>
    /// Values must match stored type ids; 0 is a real type, OtherName, not an unset marker.
    /// </summary>
    public const int OtherName = 0;
    public const int CorporateName = 1;
    public const int Trademark = 2;
  }
}
