using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a volume of a minute book: one row of its table per object.
    /// </summary>
    internal class DAMinuteBookVolume : DataAccessBase
    {
        public DAMinuteBookVolume(DbStorage storage)
            : base(CorporateEntities.MinuteBookVolume, storage)
        {
        }
    }
}
