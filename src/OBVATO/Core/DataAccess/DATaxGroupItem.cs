using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a tax of a tax group: one row of its table per object.
    /// </summary>
    internal class DATaxGroupItem : DataAccessBase
    {
        public DATaxGroupItem(DbStorage storage)
            : base(LedgerEntity.TaxGroupItem, storage)
        {
        }
    }
}
