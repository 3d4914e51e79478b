using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The indexed time sheet (indexed_data.timesheet): who is on what activity on which day. An
    /// activity gives one row per assignee on its start time; a time entry gives one row for its
    /// actor on its day. SyncFrom replaces the rows of the object (none once it is deleted).
    /// </summary>
    public static class IndexedTimesheet
    {
        public static Status SyncFrom(Activity activity)
        {
            DAIndexedTimesheet da = new DAIndexedTimesheet(activity.Context.Storage);
            Status status = da.DeleteActivityRows(activity.Id);
            if (status != Status.Success || activity.IsDeleted)
                return status;

            foreach (int actorId in activity.Assignees.Select(x => x.ActorId).Distinct())
            {
                status = da.AddRow(activity.Id, null, activity.StartTime, actorId);
                if (status != Status.Success)
                    return status;
            }
            return status;
        }

        public static Status SyncFrom(ActivityTime activityTime)
        {
            DAIndexedTimesheet da = new DAIndexedTimesheet(activityTime.Context.Storage);
            Status status = da.DeleteActivityTimeRows(activityTime.Id);
            if (status != Status.Success || activityTime.IsDeleted)
                return status;

            return da.AddRow(activityTime.ActivityId, activityTime.Id, activityTime.OccurredOn, activityTime.ActorId);
        }
    }
}
