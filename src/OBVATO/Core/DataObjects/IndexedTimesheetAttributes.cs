/*
 * Names the indexed timesheet attributes: activity, time entry, date and actor.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IndexedTimesheetAttributes
  {
    ActivityId,
    ActivityTimeId,
    OccuredOn,
    ActorId
  }
}
