namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Fields that calls, messages and sync records share: the ids the phone service gives them
    /// and the record last received from it.
    /// </summary>
    public enum BusinessConnectAttributes
    {
        BusinessConnectId,
        BusinessConnectAccountId,
        BusinessConnectExtensionId,
        BusinessConnectExtensionIds,
        BusinessConnectData
    }
}
