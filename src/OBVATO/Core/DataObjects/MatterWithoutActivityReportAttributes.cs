/*
 * Names the matter and the date of its last activity.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MatterWithoutActivityReportAttributes
  {
    MatterId,
    LastActivityDate
  }
}
