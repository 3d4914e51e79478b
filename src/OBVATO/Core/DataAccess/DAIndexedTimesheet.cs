using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed time sheet (indexed_data.timesheet): one row per time entry of
    /// an activity, by actor and day.
    /// </summary>
    internal class DAIndexedTimesheet : DAIndexedDataBase
    {
        public DAIndexedTimesheet(DbStorage storage)
            : base(IndexedDataEntity.Timesheet, storage)
        {
        }

        /// <summary>
        /// Drops the join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "activity_id", "activity_time_id", "occuredon", "actor_id");
        }

        /// <summary>
        /// Builds the join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "activity_id", "activity_time_id", "occuredon", "actor_id");
        }

        /// <summary>
        /// Removes the rows of the activity itself (not those of its time entries).
        /// </summary>
        public Status DeleteActivityRows(int activityId)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "DELETE FROM " + TableName;
            qb += "WHERE " + ColumnName(IndexedTimesheetAttributes.ActivityId) + " = " + qb.FormatParam(activityId);
            qb += "AND " + ColumnName(IndexedTimesheetAttributes.ActivityTimeId) + " IS NULL";
            return ExecuteNonQuery(qb);
        }

        /// <summary>
        /// Removes the rows of a time entry.
        /// </summary>
        public Status DeleteActivityTimeRows(int activityTimeId)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "DELETE FROM " + TableName;
            qb += "WHERE " + ColumnName(IndexedTimesheetAttributes.ActivityTimeId) + " = " + qb.FormatParam(activityTimeId);
            return ExecuteNonQuery(qb);
        }

        public Status AddRow(int activityId, int? activityTimeId, DateTime? occurredOn, int actorId)
        {
            JCAttributeCollection attributes = new JCAttributeCollection();
            attributes[IndexedTimesheetAttributes.ActivityId] = activityId;
            attributes[IndexedTimesheetAttributes.ActivityTimeId] = activityTimeId;
            attributes[IndexedTimesheetAttributes.OccuredOn] = occurredOn;
            attributes[IndexedTimesheetAttributes.ActorId] = actorId;
            return Save(attributes, true);
        }
    }
}
