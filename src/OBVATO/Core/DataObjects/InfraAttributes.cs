/*
 * Numbers the infra attributes: Name, Key, IsRemoteInfra and SynchronizeApi.
 */
namespace OBVATO.Core.DataObjects
{
    public enum InfraAttributes
    {
        Name = 0,
        Key = 1,
        IsRemoteInfra = 2,
        SynchronizeApi = 3
    }
}
