using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed documents that outside sources brought in
    /// (indexed_data.external_gdedoc) that the external document lists search.
    /// </summary>
    internal class DAIndexedExternalJaltetroDoc : DAIndexedDataBase
    {
        public DAIndexedExternalJaltetroDoc(DbStorage storage)
            : base(IndexedJaltetroEntity.ExternalJaltetroDoc, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "external_id", "folder_id", "gdedoc_id", "matter_id", "office_id", "user_actor_id");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "external_id", "folder_id", "gdedoc_id", "matter_id", "office_id", "user_actor_id");
        }
    }
}
