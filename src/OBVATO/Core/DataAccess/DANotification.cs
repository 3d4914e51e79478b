using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a notification about an object: one row of its table per object.
    /// </summary>
    internal class DANotification : DataAccessBase
    {
        public DANotification(DbStorage storage)
            : base(BusinessEntity.Notification, storage)
        {
        }
    }
}
