using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Base of the data access to one table of the indexed data (the "indexed_data" schema that
    /// the search and the reports read). Its secondary indexes are dropped before a massive
    /// import and built again after it (ExecuteIndexes).
    /// </summary>
    internal abstract class DAIndexedDataBase : DataAccessBase
    {
        protected DAIndexedDataBase(Enum entity, DbStorage storage)
            : base(entity, storage)
        {
        }

        /// <summary>
        /// One row by id, read with the table's own columns. The id and deleted columns are named
        /// with the table, because the reads of the indexed tables join other tables
        /// (BuildFromTableQuery) whose columns have the same names.
        /// </summary>
        protected override QueryBuilder BuildLoadQuery(int id)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT " + TableName + ".* FROM " + BuildFromTableQuery(query);
            query += " WHERE " + ColumnName(TableName, StandardAttributes.Id) + "=" + query.FormatParam(id, false);
            if (HasColumn(TrackingAttributes.Deleted))
            {
                query += " AND " + ColumnName(TableName, TrackingAttributes.Deleted) + "=" + query.FormatParam(false, false);
            }
            return query;
        }

        /// <summary>
        /// Creates, or drops, one index per column of the table, named idx_table_column: GIN for
        /// the arrays (search_parts, *_ids) and trigram GIN for search_string, B-tree otherwise.
        /// </summary>
        protected Status ExecuteIndexes(bool create, params string[] columns)
        {
            string table = TableName.Substring(TableName.IndexOf('.') + 1);
            string schema = TableName.Substring(0, Math.Max(TableName.IndexOf('.'), 0));
            QueryBuilder query = Storage.CreateQueryBuilder();
            foreach (string column in columns)
            {
                string name = "idx_" + table + "_" + column;
                if (!create)
                {
                    query += "DROP INDEX IF EXISTS " + (schema.Length > 0 ? schema + "." : string.Empty) + name + ";";
                }
                else if (column == "search_string")
                {
                    query += "CREATE INDEX IF NOT EXISTS " + name + " ON " + TableName + " USING gin (" + column + " gin_trgm_ops);";
                }
                else
                {
                    string method = column == "search_parts" || column.EndsWith("_ids") ? "gin" : "btree";
                    query += "CREATE INDEX IF NOT EXISTS " + name + " ON " + TableName + " USING " + method + " (" + column + ");";
                }
            }
            return ExecuteNonQuery(query);
        }
    }
}
