using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an amount applied from one transaction to another: one row of its table per object.
    /// </summary>
    internal class DAAppliedDetail : DataAccessBase
    {
        public DAAppliedDetail(DbStorage storage)
            : base(LedgerEntity.AppliedDetail, storage)
        {
        }
    }
}
