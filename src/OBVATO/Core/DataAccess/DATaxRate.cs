using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the rate of a tax over a period: one row of its table per object.
    /// </summary>
    internal class DATaxRate : DataAccessBase
    {
        public DATaxRate(DbStorage storage)
            : base(LedgerEntity.TaxRate, storage)
        {
        }
    }
}
