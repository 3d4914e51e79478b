using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access for the job logs.
    /// </summary>
    internal class DAJobLog : DataAccessBase
    {
        public DAJobLog(DbStorage storage) : base(ServicesEntities.JobLog, storage) { }

        /// <summary>
        /// Deletes the logs whose id is at most maxId, except the keepLastX most recent ones (the
        /// highest ids of the table).
        /// </summary>
        public Status Cleanup(int keepLastX, int maxId)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "DELETE FROM " + TableName;
            qb += "WHERE " + ColumnName(StandardAttributes.Id) + " <= " + qb.FormatParam(maxId);
            qb += "AND " + ColumnName(StandardAttributes.Id) + " NOT IN (";
            qb += "SELECT " + ColumnName(StandardAttributes.Id) + " FROM " + TableName;
            qb += "ORDER BY " + ColumnName(StandardAttributes.Id) + " DESC";
            qb += "LIMIT " + qb.FormatParam(keepLastX) + ")";
            return ExecuteNonQuery(qb);
        }
    }
}
