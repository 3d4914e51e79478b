using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a classification item: one row of its table per object.
    /// </summary>
    internal class DAClassificationItem : DataAccessBase
    {
        public DAClassificationItem(DbStorage storage)
            : base(ListEntity.ClassificationItem, storage)
        {
        }
    }
}
