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
    }
}
