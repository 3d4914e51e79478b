using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a timetable template: one row of its table per object.
    /// </summary>
    internal class DATimetableTemplate : DataAccessBase
    {
        public DATimetableTemplate(DbStorage storage)
            : base(EventEntity.TimetableTemplate, storage)
        {
        }
    }
}
