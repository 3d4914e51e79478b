namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Fields of the search index entry of a message (IndexedBCMessage), copied from its message record.
    /// </summary>
    public enum IndexedBCMessageAttributes
    {
        MatterId,
        ActivityId,
        Availability,
        CreationTime,
        Direction,
        From,
        To,
        MessageStatus,
        Priority,
        ReadStatus,
        Subject,
        Type,
        HasAttachments
    }
}
