using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a transaction on a client asset: one row of its table per object.
    /// </summary>
    internal class DAClientAssetTransaction : DataAccessBase
    {
        public DAClientAssetTransaction(DbStorage storage)
            : base(LedgerEntity.ClientAssetTransaction, storage)
        {
        }
    }
}
