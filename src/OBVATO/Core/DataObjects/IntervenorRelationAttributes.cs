/*
 * Names the attributes relating an intervenor to another, plus a reference number.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IntervenorRelationAttributes
  {
    IntervenorId,
    RelatedToId,
    ReferenceNumber
  }
}
