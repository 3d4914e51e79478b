using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed deleted documents.
    /// </summary>
    internal class DAIndexedJaltetroDocDeleted : DAIndexedDataBase
    {
        public DAIndexedJaltetroDocDeleted(DbStorage storage)
            : base(IndexedJaltetroEntity.DocDeleted, storage)
        {
        }

        /// <summary>
        /// Drops the search and link indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "object_id", "folder_id");
        }

        /// <summary>
        /// Builds the search and link indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "object_id", "folder_id");
        }
    }
}
