/*
 * Names the three free-text lines of an international address.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InternationalAddressAttributes
  {
    Line1,
    Line2,
    Line3
  }
}
