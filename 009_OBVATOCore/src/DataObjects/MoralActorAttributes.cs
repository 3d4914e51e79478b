namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a moral actor.
  /// </summary>
  public enum MoralActorAttributes
  {
    Name,
    MinuteBookId,
    NameEn
  }
}
