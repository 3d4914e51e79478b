using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access for the alerts of the services (ServicesEntities.Alert).
    /// </summary>
    internal class DAAlert : DataAccessBase
    {
        public DAAlert(DbStorage storage) : base(ServicesEntities.Alert, storage) { }
    }
}
