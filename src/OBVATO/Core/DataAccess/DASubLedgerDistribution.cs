using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a distribution line of a sub-ledger transaction: one row of its table per object.
    /// </summary>
    internal class DASubLedgerDistribution : DataAccessBase
    {
        public DASubLedgerDistribution(DbStorage storage)
            : base(LedgerEntity.SubLedgerDistribution, storage)
        {
        }
    }
}
