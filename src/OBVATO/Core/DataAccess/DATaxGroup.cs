using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a group of taxes: one row of its table per object.
    /// </summary>
    internal class DATaxGroup : DataAccessBase
    {
        public DATaxGroup(DbStorage storage)
            : base(LedgerEntity.TaxGroup, storage)
        {
        }
    }
}
