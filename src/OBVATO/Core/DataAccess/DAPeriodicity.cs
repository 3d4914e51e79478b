using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a periodicity of events: one row of its table per object.
    /// </summary>
    internal class DAPeriodicity : DataAccessBase
    {
        public DAPeriodicity(DbStorage storage)
            : base(EventEntity.Periodicity, storage)
        {
        }
    }
}
