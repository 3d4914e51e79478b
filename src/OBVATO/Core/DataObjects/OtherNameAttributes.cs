/*
 * Names a corporation's other name: its name, type, reference number and jurisdiction.
 */
namespace OBVATO.Core.DataObjects
{
  public enum OtherNameAttributes
  {
    CorporationId,
    Name,
    Type,
    ReferenceNumber,
    JurisdictionId
  }
}
