namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Fields of the search index entry of a call (IndexedBCCall), copied from its call log record.
    /// </summary>
    public enum IndexedBCCallAttributes
    {
        SessionId,
        MatterId,
        ActivityId,
        Direction,
        From,
        To,
        Type,
        Action,
        Result,
        StartTime,
        Duration,
        WithRecording
    }
}
