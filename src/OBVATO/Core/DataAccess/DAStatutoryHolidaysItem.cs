using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a statutory holiday of a list: one row of its table per object.
    /// </summary>
    internal class DAStatutoryHolidaysItem : DataAccessBase
    {
        public DAStatutoryHolidaysItem(DbStorage storage)
            : base(EventEntity.StatutoryHolidaysItem, storage)
        {
        }
    }
}
