/*
 * Lists the data types a property can hold, from Boolean = 0 to Text = 5.
 */
namespace OBVATO.Core.DataObjects
{
  public enum PropertyDataType
  {
    Boolean,
    Integer,
    Decimal,
    Time,
    Date,
    Text
  }
}
