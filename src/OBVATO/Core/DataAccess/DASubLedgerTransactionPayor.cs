using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a payor of a sub-ledger transaction: one row of its table per object.
    /// </summary>
    internal class DASubLedgerTransactionPayor : DataAccessBase
    {
        public DASubLedgerTransactionPayor(DbStorage storage)
            : base(LedgerEntity.SubLedgerTransactionPayor, storage)
        {
        }
    }
}
