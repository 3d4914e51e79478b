using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Data access to the sync records: one row per account, extension and synced class.
    /// </summary>
    internal class DABCSyncInfo : DataAccessBase
    {
        public DABCSyncInfo(DbStorage storage)
            : base(BusinessConnectEntity.SyncInfo, storage)
        {
        }
    }
}
