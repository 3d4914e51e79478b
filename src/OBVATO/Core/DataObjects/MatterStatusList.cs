namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Matter statuses (system ids of the ClassificationSystemIds.MatterStatus items) by the names
    /// the statistics reports give them. New is MatterStatusSystemIds.New; no file gives Open and
    /// Billed, so they take the numbers that follow MatterStatuses.
    /// </summary>
    public enum MatterStatusList
    {
        New = MatterStatusSystemIds.New,
        Open = MatterStatuses.AmC + 1,
        Billed,
    }
}
