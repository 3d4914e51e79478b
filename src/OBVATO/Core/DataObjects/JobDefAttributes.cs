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
    DelayedStartTime,

    // Other names callers give the same values (BTEntity: the jobs of an entity by its key).
    JOB_TYPE = Type,
    ENTITY_KEY = EntityKey,
    PARAMETERS = Parameters,
    matter_key = EntityKey,
  }
}
