using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an asset held for a client: one row of its table per object.
    /// </summary>
    internal class DAClientAsset : DataAccessBase
    {
        public DAClientAsset(DbStorage storage)
            : base(LedgerEntity.ClientAsset, storage)
        {
        }
    }
}
