namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of the matter count per closing code.
  /// </summary>
  public enum MatterByClosingCodeAggregateAttributes
  {
    /// <summary>
    /// Nb de fichiers / Codes de clôture
    /// </summary>
    Count,
    /// <summary>
    /// Code de fermeture
    /// </summary>
    CodeId,
    /// <summary>
    /// Classification des types des fichiers
    /// </summary>
    MatterClassificationId
  }
}
