/*
 * Names the single report column for moral actors: the name.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MoralActorReportAttributes
  {
    Name
  }
}
