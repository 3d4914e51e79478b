/*
 * Names the report columns for a corporation's other names, with their type, jurisdiction and
 * dates.
 */
namespace OBVATO.Core.DataObjects
{ 
  public enum OtherNameReportAttributes
  {
    CorpoId,
    Name,
    TypeId,
    TypeName,
    JurisdictionId,
    JurisdictionName,
    ReferenceNumber,
    StartDate,
    EndDate
  }
}
