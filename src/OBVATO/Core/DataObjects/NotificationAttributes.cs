namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a notification attached to any object.
  /// </summary>
  public enum NotificationAttributes
  {
    ObjectClassId,
    ObjectId,
    Level,
    Message,
    /// <summary>
    /// Title is the message if not provided
    /// </summary>
    Title
  }
}
