/*
 * Builds PostgreSQL command text for a key-value table; it returns strings and does not execute
 * them. Gets, key-generating adds, deletes and updates call server-side functions in the base
 * schema. Adding with an explicit key is a direct INSERT whose table and column names come from
 * the storage's mappings. Every argument goes through the query builder's FormatParam rather than
 * plain concatenation.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Storage
{

    public class PostgresKeyValueStore : KeyValueStore
    {
        public PostgresKeyValueStore(DbStorage storage) : base(storage)
        {
        }

        public override string BuildGetCommand(string key)
        {
            // Each argument is appended through its own FormatParam call, and the finished text is
            // read from CommandText. The builder variable is reassigned after each + because the
            // result of + carries the accumulated text.
            QueryBuilder queryBuilder = m_Storage.CreateQueryBuilder() + "SELECT base.keyvalue_get(";
            return (queryBuilder + queryBuilder.FormatParam(key, false) + ")").CommandText;
        }

        /// <summary>
        /// Overload without a key: the function receives the value, the user and the desired key
        /// length, so the key is produced on the server.
        /// </summary>
        public override string BuildAddCommand(string value, string user, int keyLenght)
        {        
            QueryBuilder queryBuilder = m_Storage.CreateQueryBuilder() + "SELECT base.keyvalue_add(";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(value, false) + ",";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(user, false) + ",";
            return (queryBuilder + queryBuilder.FormatParam(keyLenght, false) + ")").CommandText;
        }

        public override string BuildAddCommand(string key, string value, string user)
        {
            QueryBuilder queryBuilder =
                m_Storage.CreateQueryBuilder() +
                "INSERT INTO " +
                m_Storage.TableName(BaseEntity.KeyValue) +
                "(" +
                m_Storage.GetAttributesMapping(BaseEntity.KeyValue).Get(KeyValueAttributes.Key) +
                "," +
                m_Storage.GetAttributesMapping(BaseEntity.KeyValue).Get(KeyValueAttributes.Value) +
                "," +
                m_Storage.GetAttributesMapping(BaseEntity.KeyValue).Get(TrackingAttributes.CreatedOn) +
                "," +
                m_Storage.GetAttributesMapping(BaseEntity.KeyValue).Get(TrackingAttributes.CreatedBy) +
                ") VALUES (";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(key, false) + ",";
            // The creation time is the database server's LOCALTIMESTAMP, not the client clock. The
            // column order (key, value, created-on, created-by) must match the order of the VALUES
            // list.
            queryBuilder = queryBuilder + queryBuilder.FormatParam(value, false) + "," + "LOCALTIMESTAMP,";
            return (queryBuilder + queryBuilder.FormatParam(user, false) + ")").CommandText;
        }

        /// <summary>
        /// hardDelete is passed to the function as its third argument; what it changes is decided
        /// on the server.
        /// </summary>
        public override string BuildDeleteCommand(string key, string user, bool hardDelete)
        {
            QueryBuilder queryBuilder = m_Storage.CreateQueryBuilder() + "SELECT base.keyvalue_delete(";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(key, false) + ",";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(user, false) + ",";
            return (queryBuilder + queryBuilder.FormatParam(hardDelete, false) + ")").CommandText;
        }

        public override string BuildUpdateCommand(string key, string value, string user)
        {
            QueryBuilder queryBuilder = m_Storage.CreateQueryBuilder() + "SELECT base.keyvalue_update(";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(key, false) + ",";
            queryBuilder = queryBuilder + queryBuilder.FormatParam(value, false) + ",";
            return (queryBuilder + queryBuilder.FormatParam(user, false) + ")").CommandText;
        }
    }
}
