/*
 * Names a keyword's attributes: object class, parent, key, system id and group.
 */
namespace OBVATO.Core.DataObjects
{
  public enum KeywordAttributes
  {
    ObjectClassId,
    ParentId,
    Key,
    SystemId,
    GroupId,
  }
}
