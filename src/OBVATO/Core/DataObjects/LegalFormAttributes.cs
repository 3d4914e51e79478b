namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a legal form.
  /// </summary>
  public enum LegalFormAttributes
  {
    /// <summary>
    /// Legal Form informations
    /// </summary>
    NameId,
    /// <summary>
    /// TABLES
    /// </summary>
    LinkedTitles,
    /// <summary>
    /// SHARE CATEGORIES
    /// </summary>
    LinkedShareOperations
  }
}
