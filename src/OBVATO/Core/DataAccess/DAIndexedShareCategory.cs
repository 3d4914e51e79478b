using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed share categories (indexed_data.sharecategory) that the share category lists search and filter.
    /// </summary>
    internal class DAIndexedShareCategory : DAIndexedDataBase
    {
        public DAIndexedShareCategory(DbStorage storage)
            : base(IndexedDataEntity.ShareCategory, storage)
        {
        }
    }
}
