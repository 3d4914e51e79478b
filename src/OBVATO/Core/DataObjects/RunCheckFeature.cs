namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The features of the checks a user runs (FeaturePermission.FeatureId): computing the tasks
    /// of the Draranix integration, and its successor, computing the aging tasks, to which the
    /// permission schema 1.45 copies the Execute permissions. Feature codes are negative, in a
    /// block of their own beside those of OBVATO.Classes.FeatureIds.
    /// </summary>
    public enum RunCheckFeature
    {
        ComputeTasksDraranix = -1601,
        ComputeAgingTasks = -1602,
    }
}
