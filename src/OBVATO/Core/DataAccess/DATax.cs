using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a tax: one row of its table per object.
    /// </summary>
    internal class DATax : DataAccessBase
    {
        public DATax(DbStorage storage)
            : base(LedgerEntity.Tax, storage)
        {
        }
    }
}
