namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a published file.
  /// </summary>
  public enum PublishedFileAttributes
  {
    LinkToClassId,
    LinkToObjectId,
    FileType,
    RemoteBOKey,
    RemoteFileKey,
    LastPublish,
    DefinitionId,
    /// <summary>
    /// File name, with no zip extension
    /// </summary>
    Name,
    JaltetroDocIds,
    FileFormat,
    /// <summary>
    /// Temporary
    /// </summary>
    ExpirationDate,
    /// <summary>
    /// File comment
    /// </summary>
    Comments,

    // Other names callers give the same values.
    LinkTo = LinkToClassId,
    PublishedClassId = LinkToClassId,
    LinkToClassID = LinkToClassId,
    ObjectId = LinkToObjectId,
    LinkIdTo = LinkToObjectId,
  }
}
