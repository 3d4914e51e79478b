/*
 * Names the attributes attaching a meta-data object to an object of a class.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MetaDataAttributes
  {
    ObjectClassId,
    ObjectId,
    MetaDataObject
  }
}
