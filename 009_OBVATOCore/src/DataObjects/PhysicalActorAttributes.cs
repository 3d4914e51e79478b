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
    Initials
  }
}
