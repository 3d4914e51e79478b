/*
 * Names the attributes linking a keyword to an object of a class, plus its group.
 */
namespace OBVATO.Core.DataObjects
{
  public enum KeywordLinkAttributes
  {
    KeywordId,
    ObjectId,
    ObjectClassId,
    GroupId,
  }
}
