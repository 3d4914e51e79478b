using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a matter (business.matter): one row of its table per object.
    /// </summary>
    internal class DAMatter : DataAccessBase
    {
        public DAMatter(DbStorage storage)
            : base(MatterEntity.Matter, storage)
        {
        }
    }
}
