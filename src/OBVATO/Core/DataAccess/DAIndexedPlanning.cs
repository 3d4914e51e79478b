using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed plannings; reads join the tables whose columns their lists show and filter.
    /// </summary>
    internal class DAIndexedPlanning : DAIndexedDataBase
    {
        public DAIndexedPlanning(DbStorage storage)
            : base(IndexedDataEntity.Planning, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "matter_id", "timetable_id", "activities_assignee_actor_ids");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "matter_id", "timetable_id", "activities_assignee_actor_ids");
        }

        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            string planning = TableName;
            return planning
                + " LEFT JOIN " + Storage.TableName(IndexedDataEntity.Matter) + " ON " + ColumnName(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + ColumnName(planning, IndexedPlanningAttributes.MatterId);
        }
    }
}
