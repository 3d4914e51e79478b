using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed sessions of the users (indexed_data.user_session) that the
    /// session lists search.
    /// </summary>
    internal class DAIndexedUserSession : DAIndexedDataBase
    {
        public DAIndexedUserSession(DbStorage storage)
            : base(IndexedCoreLoginEntity.UserSession, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "user_id", "login_time", "last_touch");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "user_id", "login_time", "last_touch");
        }
    }
}
