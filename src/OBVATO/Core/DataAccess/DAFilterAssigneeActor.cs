using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The count of the activities assigned to each actor (filters.assignee_actor) that the
    /// assignee filters read: a trigger on the activity assignees keeps it in step
    /// (FiltersSchemaRes_1_0.storedprocs). The sync may be paused during a massive import and
    /// resumed after it, which counts everything again.
    /// </summary>
    internal class DAFilterAssigneeActor : DataAccessBase
    {
        private const string c_Trigger = "tr_filters_assignee_actor";

        public DAFilterAssigneeActor(DbStorage storage)
            : base(FiltersEntity.AssigneeActor, storage)
        {
        }

        /// <summary>
        /// Counts the assignees of every activity again.
        /// </summary>
        public Status ResetAssigneeActorTable()
        {
            return ExecuteNonQuery(Storage.CreateQueryBuilder() + "SELECT filters.reset_assignee_actor();");
        }

        /// <summary>
        /// Stops the trigger that keeps the counts in step.
        /// </summary>
        public Status PauseAssigneeActorSync()
        {
            return ExecuteNonQuery(Storage.CreateQueryBuilder() + "ALTER TABLE " + Storage.TableName(EventEntity.ActivityAssignee) + " DISABLE TRIGGER " + c_Trigger + ";");
        }

        /// <summary>
        /// Starts the trigger again and counts what changed while it was stopped.
        /// </summary>
        public Status ResumeAssigneeActorSync()
        {
            Status status = ExecuteNonQuery(Storage.CreateQueryBuilder() + "ALTER TABLE " + Storage.TableName(EventEntity.ActivityAssignee) + " ENABLE TRIGGER " + c_Trigger + ";");
            return status == Status.Success ? ResetAssigneeActorTable() : status;
        }
    }
}
