namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// The search index tables of calls and messages (DABusinessConnectIndexedSchema_1_0).
    /// </summary>
    public enum BusinessConnectIndexedEntity
    {
        Call,
        Message
    }
}
