namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a number expression.
  /// </summary>
  public enum NumberExpressionAttributes
  {
    Name,
    ObjectClassId,
    Expression,
    ClassDefSystemId,
    ClassItemSystemId,
    Comment,
    ParentId,
    /// <summary>
    /// 0 if this record is for a IBU, 1 if record is for filial
    /// , 2 if the record is for SubBureau
    /// </summary>
    InfoBureauId,
    Version,
    ClassificationItemId,
    // Column rank (base 1.18); the import (OBVATO.ImportExport.NumberExpressionImporter) copies the expressions in its order.
    Rank
  }
}
