using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a system account of the ledger: one row of its table per object.
    /// </summary>
    internal class DASystemAccount : DataAccessBase
    {
        public DASystemAccount(DbStorage storage)
            : base(LedgerEntity.SystemAccount, storage)
        {
        }
    }
}
