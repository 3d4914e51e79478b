/*
 * Manages scheduled job definitions and the jobs created from them. GetDues loads definitions
 * whose next run time has been reached for an application environment, CreateJobDef queues a
 * JobDef in the ToProcess state for one of them, and ScheduleNextRun computes and saves the
 * definition's following run time. Schedule, Unschedule and SyncScheduleFromSettings resolve a
 * ScheduledJob by type name through JobFactories. They pass it the entity context together with a
 * newly created job context. Failures are written to a logger that is created on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.JobScheduler;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Contains helper methods for the scheduled job definition
    /// </summary>
    public static class BTScheduledJobDef
    {
        #region Members
        /// <summary>
        /// Backing field for Log, filled on first access.
        /// </summary>
        private static Logger m_logger;
        #endregion


        #region Methods
        /// <summary>
        /// Gets the next dues.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="environmentKey">The environment key.</param>
        /// <param name="maxJobs">The max jobs.</param>
        /// <returns>List{ScheduledJobDef}.</returns>
        public static List<ScheduledJobDef> GetDues(Context context, string environmentKey, uint maxJobs = 0)
        {
            var dt = new ScheduledJobDefCollection(context);
            // Ordered by NextRunTime and then by Id, so when maxJobs limits the load the most
            // overdue definitions come first and ties are resolved in a fixed order.
            dt.SortDescriptor.Add(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.NextRunTime, SortOrder.Ascending, SortNullOptions.Default);
            dt.SortDescriptor.Add(ServicesEntities.ScheduledJobDef, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);

            var criteria = new Criteria();
            // The LOCALTIMESTAMP literal compares against the database's current time rather than
            // the application clock.
            criteria.Add(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.NextRunTime, new Litteral("LOCALTIMESTAMP"), Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            // A blank key matches definitions whose AppEnvKey is null or empty, combined as one OR
            // group that is joined by AND to the time condition.
            if (string.IsNullOrWhiteSpace(environmentKey))
            {
                var envCriteria = new Criteria();
                envCriteria.Add(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.AppEnvKey, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                envCriteria.Add(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.AppEnvKey, string.Empty, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                criteria.Add(envCriteria, Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.AppEnvKey, environmentKey), Criteria.LogicalOperartors.And);
            }
            // A failed load returns null, whereas no due definitions gives an empty list.
            var status = dt.Load(criteria: criteria, limit: maxJobs);
            if (status != Status.OK)
                return null;

            // The items are copied into a list before tracking stops and the collection is
            // cleared, so the returned definitions outlive the collection's contents.
            var candidates = dt.ToList();
            dt.Tracker.Stop();
            dt.Clear();
            return candidates;
        }

        /// <summary>
        /// Creates the job definition.
        /// </summary>
        /// <param name="scheduledJobDef">The scheduled job definition.</param>
        public static void CreateJobDef(ScheduledJobDef scheduledJobDef)
        {
            // No new job is queued while one still exists for this scheduled definition. This is
            // logged at info level, not treated as an error.
            if (BTJobDefinition.Exist(scheduledJobDef))
            {
                Log.Info("A job is still in the job_def for the scheduled job id {0}", scheduledJobDef.Id);
                return;
            }
            // The job copies type, parameters, entity and environment keys, and priority from the
            // definition, and starts in the ToProcess state.
            var jd = new JobDef(scheduledJobDef.Context)
            {
                ScheduledJobDefId = scheduledJobDef.Id,
                Type = scheduledJobDef.Type,
                Parameters = scheduledJobDef.JobParameters,
                JobState = JobState.ToProcess,
                EntityKey = scheduledJobDef.EntityKey,
                AppEnvKey = scheduledJobDef.AppEnvKey,
                Priority = scheduledJobDef.Priority
            };
            // A save failure is only logged, because the method returns nothing to its caller.
            if (jd.Save() != Status.OK)
            {
                Log.Error("Unable to add a job for the scheduled job id {0}", scheduledJobDef.Id);
            }
        }

        /// <summary>
        /// Schedules the next run.
        /// </summary>
        /// <param name="scheduledJobDef">The scheduled job definition.</param>
        /// <returns>Status.</returns>
        public static Status ScheduleNextRun(ScheduledJobDef scheduledJobDef)
        {
            // Without a schedule, or when no next occurrence is found, NextRunTime is saved as
            // null, and under SQL comparison rules a null value does not satisfy the due-time
            // condition in GetDues.
            DateTime? nextRunTime = null;
            if (scheduledJobDef.Schedule != null)
            {
                // The next occurrence is computed from the storage's current time.
                nextRunTime = scheduledJobDef.Schedule.GetNextOccurence(scheduledJobDef.Context.Storage.GetCurrentTime());
                if (!nextRunTime.HasValue)
                    Log.Error("Unabale to schedule scheduled job id {0}.", scheduledJobDef.Id);
            }
            scheduledJobDef.NextRunTime = nextRunTime;

            var status = scheduledJobDef.Save();
            if (status != Status.OK)
            {
                Log.Error("Unable to schedule next run for scheduled job id {0}", scheduledJobDef.Id);
            }
            return status;
        }
        /// <summary>
        /// Finds the definition for the entity context's key and the given type. It returns null
        /// when the load does not report OK.
        /// </summary>
        internal static ScheduledJobDef GetScheduledJobDef(Context jobContext, Context entityContext, string scheduledJobType)
        {
            var scheduledJobDef = new ScheduledJobDef(jobContext);
            var criteria = new Criteria();
            criteria.Add(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.EntityKey, entityContext.GetEntityKey()));
            criteria.Add(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.Type, scheduledJobType));
            if (scheduledJobDef.Load(criteria) == Status.OK)
                return scheduledJobDef;
            return null;
        }

        /// <summary>
        /// Schedules the specified schedule type.
        /// </summary>
        /// <param name="scheduleType">Type of the schedule.</param>
        /// <param name="entityContext">The entity context.</param>
        /// <returns>Status.</returns>
        public static Status Schedule(string scheduleType, Context entityContext)
        {
            // When no ScheduledJob is obtained for the type name, the method returns
            // InvalidArguments without touching any schedule.
            var scheduler = JobFactories.Instance.Create(scheduleType).CastTo<ScheduledJob>();
            if (scheduler == null)
                return Status.InvalidArguments;
            // The job context creator is a delegate, invoked here to produce the job context
            // passed alongside the entity context.
            return scheduler.Schedule(entityContext, entityContext.GetJobContextCreator()());
        }

        /// <summary>
        /// Unschedules the specified schedule type.
        /// </summary>
        /// <param name="scheduleType">Type of the schedule.</param>
        /// <param name="entityContext">The entity context.</param>
        /// <returns>Status.</returns>
        public static Status Unschedule(string scheduleType, Context entityContext)
        {
            var scheduler = JobFactories.Instance.Create(scheduleType).CastTo<ScheduledJob>();
            if (scheduler == null)
                return Status.InvalidArguments;
            return scheduler.Unschedule(entityContext, entityContext.GetJobContextCreator()());
        }

        /// <summary>
        /// Syncs the schedule from settings.
        /// </summary>
        /// <param name="entityContext">The entity context.</param>
        /// <returns>Status.</returns>
        public static Status SyncScheduleFromSettings(Context entityContext)
        {
            // Each call replaces status, so the returned value reflects only the last sync that
            // ran, and an earlier failure is not reported.
            var status = SyncScheduleFromSettings("OBVATO.JE.JobSchedulers.BenchmarkJobScheduler", entityContext);
            status = SyncScheduleFromSettings("OBVATO.JE.JobSchedulers.EmailJobScheduler", entityContext);
            status = SyncScheduleFromSettings("OBVATO.JE.JobSchedulers.CleanupExpiredSharingScheduler", entityContext);
            status = SyncScheduleFromSettings("OBVATO.JE.JobSchedulers.SyncLoggingJobScheduler", entityContext);
            // The pending-request scheduler is synced only when the "juris_mandat" schema at "1.1"
            // exists in storage.
            if (entityContext.Storage.IsSchemaCreated("juris_mandat", "1.1"))
                status = SyncScheduleFromSettings("OBVATO.JM.JobSchedulers.CheckPendingRequestScheduler", entityContext);
            return status;
        }

        /// <summary>
        /// Syncs the schedule from settings.
        /// </summary>
        /// <param name="scheduleType">Type of the schedule.</param>
        /// <param name="entityContext">The entity context.</param>
        /// <returns>Status.</returns>
        public static Status SyncScheduleFromSettings(string scheduleType, Context entityContext)
        {
            var scheduler = JobFactories.Instance.Create(scheduleType).CastTo<ScheduledJob>();
            if (scheduler == null)
                return Status.InvalidArguments;

            return scheduler.SyncScheduleFromSettings(entityContext, entityContext.GetJobContextCreator()());
        }

        /// <summary>
        /// Gets the scheduled job definitions.
        /// </summary>
        /// <param name="jobContext">The job context.</param>
        /// <param name="entityKey">The entity key.</param>
        /// <returns>ScheduledJobDefCollection.</returns>
        public static ScheduledJobDefCollection GetScheduledJobDefs(Context jobContext, string entityKey)
        {
            // Returns null when the load fails, instead of an empty collection.
            var scheduledJobDefCollection = new ScheduledJobDefCollection(jobContext);
            var status = scheduledJobDefCollection.Load(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.EntityKey, entityKey));
            if (status == Status.OK)
                return scheduledJobDefCollection;
            return null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Creates the logger named "BTJobDef" on first access and reuses it afterwards.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("BTJobDef");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
