using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a merger: one row of its table per object.
    /// </summary>
    internal class DAMerge : DataAccessBase
    {
        public DAMerge(DbStorage storage)
            : base(CorporateEntities.Merge, storage)
        {
        }
    }
}
