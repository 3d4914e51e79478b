using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed conversations (indexed_data.chat) that the chat lists and the
    /// document reports search.
    /// </summary>
    internal class DAIndexedChat : DAIndexedDataBase
    {
        public DAIndexedChat(DbStorage storage)
            : base(IndexedDataEntity.Chat, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "matter_id", "activity_id", "started_by_id", "participant_actor_ids");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "matter_id", "activity_id", "started_by_id", "participant_actor_ids");
        }
    }
}
