using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a service of a host: one row of its table per object.
    /// </summary>
    internal class DAServiceInfo : DataAccessBase
    {
        public DAServiceInfo(DbStorage storage)
            : base(ServicesEntities.ServiceInfo, storage)
        {
        }
    }
}
