/*
 * Names the two corporations and the date of a merge.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MergeAttributes
  {
    CorporationId,
    MergedCorporationId,
    MergeDate
  }
}
