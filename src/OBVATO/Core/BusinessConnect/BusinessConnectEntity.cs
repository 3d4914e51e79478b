namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// The tables of the phone service data (DABusinessConnectSchema_1_0), named in criteria.
    /// </summary>
    public enum BusinessConnectEntity
    {
        Call,
        Message,
        SyncInfo
    }
}
