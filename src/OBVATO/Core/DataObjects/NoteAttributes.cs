/*
 * Names a note's target object by class and id, its date and its value.
 */
namespace OBVATO.Core.DataObjects
{
  public enum NoteAttributes
  {
    ObjectClassId,
    ObjectId,
    Date,
    Value
  }
}
