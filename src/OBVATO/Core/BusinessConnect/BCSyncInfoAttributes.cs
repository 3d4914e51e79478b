namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Fields of a sync record: the class of the synced objects and where the last sync stopped.
    /// </summary>
    public enum BCSyncInfoAttributes
    {
        ObjectClassId,
        SyncToken,
        SyncTime
    }
}
