using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a host that runs the program's services: one row of its table per object.
    /// </summary>
    internal class DAServiceHost : DataAccessBase
    {
        public DAServiceHost(DbStorage storage)
            : base(ServicesEntities.ServiceHost, storage)
        {
        }
    }
}
