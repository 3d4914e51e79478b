/*
 * Numbers the scheduled update attributes, including batch keys that link dependent batches, and
 * lists the update states from Scheduled to NoChange.
 */
namespace OBVATO.Core.DataObjects
{
    public enum ScheduledUpdateAttributes
    {
        EntityKey = 0,
        DestAppEnvKey = 1,
        StartHourUpdateWindow = 2,
        UpdateWindowLength = 3,
        EntitySize = 4,
        UpdateBatchKey = 5,
        UpdateState = 6,
        DependsOnUpdateBatchKey = 7,
        UpdateResults = 8
    }

    /// <summary>
    /// JurisZoneFailed is 5 here but 3 in UpdateResultStatus, so the two enums don't convert by
    /// value.
    /// </summary>
    public enum UpdateStates
    {
        Scheduled = 0,
        JobAdded = 1,
        Updating = 2,
        Updated = 3,
        Failed = 4,
        JurisZoneFailed = 5,
        NoChange = 6
    }
}
