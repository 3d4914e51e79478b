/*
 * Names the two attributes of a key-value pair.
 */
namespace OBVATO.Core.DataObjects
{
  public enum KeyValueAttributes
  {
    Key,
    Value
  }
}
