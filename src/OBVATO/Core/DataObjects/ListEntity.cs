namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Backed by int; each member's value is its position, so new members go at the end.
  /// </summary>
  public enum ListEntity : int
  {
    /// <summary>
    /// A list of strings
    /// </summary>
    StringList,

    /// <summary>
    /// Arbitrary list items that can be modified by the production support
    /// </summary>
    SystemString,

    /// <summary>
    /// User-defined list items
    /// </summary>
    UserString,

    /// <summary>
    /// Keyword header instance corresponding to a KeywordDef.
    /// </summary>
    Keyword,

    /// <summary>
    /// Keyword item applied to an object BO.
    /// </summary>
    KeywordLink,

    /// <summary>
    /// Definition of a classification.
    /// </summary>
    ClassificationDef,

    /// <summary>
    /// Association of classification to any BO
    /// </summary>
    ClassificationDefLink,

    /// <summary>
    /// A classification instance.
    /// </summary>
    ClassificationItem,

    /// <summary>
    /// Link any item to any BO
    /// </summary>
    ClassificationItemLink,

    /// <summary>
    /// A rule to verify uniqueness in classification item occurrence
    /// </summary>
    ClassificationItemDependency,

    // The other names that callers give these entities.
    Item = UserString, UserStringRef = UserString, ClassId = UserString,
    ClassificationDefs = ClassificationDef, CLASSIFICATION_DEF = ClassificationDef, Classification = ClassificationDef,
    EquivalenceCodes = ClassificationDef, TABLE_NAME = ClassificationDef,
    CLASSIFICATION_ITEM = ClassificationItem, ClassificationItems = ClassificationItem, ClassificationItemId = ClassificationItem,
    CATEGORY_ITEM_LINK = ClassificationItemLink,
  }
}
