/*
 * Names a job log entry's attributes: entity, host, parameters, result, trials and timings.
 */
namespace OBVATO.Core.DataObjects
{
  public enum JobLogAttributes
  {
    EntityKey,
    ServiceHostname,
    Type,
    JobParameters,
    Result,
    ResultMessage,
    NumberOfTrials,
    ProcessorVersion,
    CreatedOn,
    JobStartTime,
    JobEndTime
  }
}
