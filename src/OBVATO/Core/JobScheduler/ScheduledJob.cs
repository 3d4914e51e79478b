using OBVATO.Core.DataObjects;

namespace OBVATO.Core.JobScheduler
{
    /// <summary>
    /// A job that keeps a scheduled definition (ScheduledJobDef) for an entity: created through
    /// JobFactories under its type name, it schedules, unschedules or follows the entity's settings
    /// (BTScheduledJobDef.Schedule, Unschedule, SyncScheduleFromSettings).
    /// </summary>
    public abstract class ScheduledJob : Job
    {
        protected ScheduledJob(JobDef jobDef, int maxNumberOfTrials) : base(jobDef, maxNumberOfTrials)
        {
        }

        public abstract Status Schedule(Context entityContext, Context jobContext);

        public abstract Status Unschedule(Context entityContext, Context jobContext);

        public abstract Status SyncScheduleFromSettings(Context entityContext, Context jobContext);
    }
}
