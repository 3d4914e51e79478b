/*
 * Names a North American address's division, civic address, city and postal code.
 */
namespace OBVATO.Core.DataObjects
{
  public enum NorthAmericaAddressAttributes
  {
    DivisionId,
    CivicAddress,
    City,
    PostalCode
  }
}
