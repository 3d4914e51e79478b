/*
 * Names the report columns on a matter's documents, plus the matter's state, activity, actors and
 * office.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MatterDocReportAttributes
  {
    MatterNumber,
    MatterDescription,
    DocId,
    DocFileName,
    DocSize,
    DocStatus,
    MatterLastActivity,
    MatterIsActive,
    MatterType,
    MatterState,
    MatterResponsibles, // ActorIds
    MatterRefRoles, // ActorIds
    MatterAssignees, // ActorIds
    MatterOffice
  }
}
