using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed transactions of the general ledger; reads join the tables whose columns their lists show and filter.
    /// </summary>
    internal class DAIndexedGLTransaction : DAIndexedDataBase
    {
        public DAIndexedGLTransaction(DbStorage storage)
            : base(IndexedDataEntity.GLTransaction, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string");
        }
    }
}
