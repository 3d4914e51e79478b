namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a physical actor.
  /// </summary>
  public enum PhysicalActorAttributes
  {
    FirstName,
    LastName,
    Gender,
    Title,
    /// <summary>
    /// Get the company ID
    /// </summary>
    CompanyId,
    Initials,

    // In a list of attributes to load, the group and state names (Basic, OtherInformation,
    // IsActive, IsDeceased) are not columns of the physical actor row (the state is the actor's
    // lifetime), so its name and title are read in their place.
    Basic = LastName,
    OtherInformation = Title,
    IsActive = LastName,
    IsDeceased = LastName,

    // The actor's emails (Actor.Emails) are a collection of their own, not a column; the name
    // leaves them out of a copy of the actor's attributes.
    Emails = Initials + 1,
  }
}
