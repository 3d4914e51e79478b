/*
 * Builds find, count and delete SQL for the key-value table. All three end in AppendWhere, which
 * adds the not-deleted condition and then the caller's criteria.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The queries of the key-value store (base.key_value) that go by criteria: find, count and
    /// delete. A soft delete marks the entries deleted; finding and counting skip deleted entries.
    /// </summary>
    internal class DAKeyValueItem : DataAccessBase
    {
        public DAKeyValueItem(DbStorage storage)
            : base(BaseEntity.KeyValue, storage)
        {
        }

        public QueryBuilder BuildFindCommand(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT * FROM " + TableName;
            AppendWhere(query, criteria);
            return query;
        }

        public QueryBuilder BuildCountCommand(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) FROM " + TableName;
            AppendWhere(query, criteria);
            return query;
        }

        public QueryBuilder BuildDeleteCommand(ICriteria criteria, bool hardDelete)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            if (hardDelete)
            {
                // A hard delete removes rows outright, but only those not yet marked deleted,
                // because AppendWhere adds that condition to every command.
                query += "DELETE FROM " + TableName;
            }
            else
            {
                // A soft delete sets the flag to true, and the WHERE added below limits it to rows
                // whose flag is still false.
                query += "UPDATE " + TableName + " SET " + ColumnName(TrackingAttributes.Deleted) + " = " + query.FormatParam(true);
            }
            AppendWhere(query, criteria);
            return query;
        }

        private void AppendWhere(QueryBuilder query, ICriteria criteria)
        {
            // This condition is always added, so even null or empty criteria never reach deleted
            // rows.
            query += " WHERE " + ColumnName(TrackingAttributes.Deleted) + " = " + query.FormatParam(false);
            if (criteria != null && !criteria.IsEmpty)
            {
                // Parenthesized so that an OR in the criteria stays within the deleted condition.
                query += " AND (" + criteria.ToString(this) + ")";
            }
        }
    }
}
