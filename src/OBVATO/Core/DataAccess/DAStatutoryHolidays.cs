using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a list of statutory holidays: one row of its table per object.
    /// </summary>
    internal class DAStatutoryHolidays : DataAccessBase
    {
        public DAStatutoryHolidays(DbStorage storage)
            : base(EventEntity.StatutoryHolidays, storage)
        {
        }
    }
}
