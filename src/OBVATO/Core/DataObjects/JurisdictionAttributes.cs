/*
 * Names a jurisdiction's code, chamber and name attributes.
 */
namespace OBVATO.Core.DataObjects
{
  public enum JurisdictionAttributes
  {
    JurisdictionCode,
    JurisdictionChamber,
    JurisdictionName
  }
}
