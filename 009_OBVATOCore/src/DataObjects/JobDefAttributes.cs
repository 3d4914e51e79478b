namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a queued job definition.
  /// </summary>
  public enum JobDefAttributes
  {
    Type,
    Parameters,
    State,
    Status,
    CreatedOn,
    HostId,
    ResultMessage,
    NumberOfTrials,
    ServiceHostname,
    EntityKey,
    JobVersion,
    ScheduledJobDefId,
    AppEnvKey,
    Priority,
    DelayedStartTime
  }
}
