namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a moral actor.
  /// </summary>
  public enum MoralActorAttributes
  {
    Name,
    MinuteBookId,
    NameEn,

    // Other names callers give the same values: the display name is the name, the name in the
    // other language is NameEn. In a list of attributes to load, the group and state names
    // (Basic, IsActive, IsDissolved, the representative) are not columns of the moral actor row
    // (the state is the actor's lifetime), so its name is read in their place.
    DisplayName = Name,
    OtherLanguage = NameEn,
    Basic = Name,
    IsActive = Name,
    IsDissolved = Name,
    RepresentativeId = Name,
  }
}
