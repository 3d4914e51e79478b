namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a repeating schedule.
  /// </summary>
  public enum PeriodicityAttributes
  {
    /// <summary>
    /// Start of periodicity
    /// </summary>
    StartingDate,
    /// <summary>
    /// End of periodicity or null
    /// </summary>
    EndingDate,
    /// <summary>
    /// Nb of time the event is repeated
    /// </summary>
    NumOccurrence,
    /// <summary>
    /// Handles the repeating occurence
    /// </summary>
    Data
  }
}
