/*
 * Numbers the host attributes: address, port, database credentials, entity count and infra.
 */
namespace OBVATO.Core.DataObjects
{
    public enum HostAttributes
    {
        Address = 0,
        Port = 1,
        DbUserName = 2,
        DbPassword = 3,
        AsUser = 4,
        CanAddEntity = 5,
        NumEntities = 6,
        InfraId = 7
    }
}
