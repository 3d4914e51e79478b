namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of an interest rate valid between Start and End.
  /// </summary>
  public enum InterestRateAttributes
  {
    /// <summary>
    /// Lifetime Start
    /// </summary>
    Start,
    /// <summary>
    /// Lifetime End
    /// </summary>
    End,
    /// <summary>
    /// Taux %
    /// </summary>
    YearlyRate,
    /// <summary>
    /// Reference / Description
    /// </summary>
    Reference,
    /// <summary>
    /// Order of apply (secondary)
    /// </summary>
    Number
  }
}
