using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a courthouse: one row of its table per object.
    /// </summary>
    internal class DACourthouse : DataAccessBase
    {
        public DACourthouse(DbStorage storage)
            : base(MatterEntity.Courthouse, storage)
        {
        }
    }
}
