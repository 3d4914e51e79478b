using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed documents that the document search reads.
    /// </summary>
    internal class DAIndexedJaltetroDoc : DAIndexedDataBase
    {
        public DAIndexedJaltetroDoc(DbStorage storage)
            : base(IndexedJaltetroEntity.Doc, storage)
        {
        }

        /// <summary>
        /// Drops the search and link indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "object_id", "folder_id", "class_item_ids");
        }

        /// <summary>
        /// Builds the search and link indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "object_id", "folder_id", "class_item_ids");
        }
    }
}
