/*
 * Lists a job's processing states, numbered from ToProcess = 0 to Error = 4.
 */
namespace OBVATO.Core.DataObjects
{
  public enum JobState
  {
    ToProcess,
    Queued,
    Processing,
    Done,
    Error
  }
}
