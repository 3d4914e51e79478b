using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a holiday: one row of its table per object.
    /// </summary>
    internal class DAHoliday : DataAccessBase
    {
        public DAHoliday(DbStorage storage)
            : base(EventEntity.Holiday, storage)
        {
        }
    }
}
