/*
 * Reads JobDef records through fresh JobDefCollection instances, each query built as its own
 * Criteria on ServicesEntities.JobDef. Get selects jobs that may be picked up for a given host,
 * host id, environment, priority and type, once any delayed start has passed, ordered by priority
 * and then id. The remaining methods check whether jobs exist for a scheduled definition, list
 * pending delayed jobs of a type, and test whether an entity has jobs in given states. No state is
 * shared between calls apart from the lazily created logger.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTJobDefinition
    {
        #region  Members
        private static Logger m_logger;
        #endregion

        #region - Methods -
        /// <summary>
        /// Keeps jobs whose state is in states, then narrows them by host name, environment, host
        /// id, delay, maxPriority and jobType. maxJobs is passed to Load as the row limit. Returns
        /// null when loading fails.
        /// </summary>
        public static List<JobDef> Get(JobState[] states, Context context, string environmentKey, uint maxJobs = 0,
                                        string hostName = "", int? hostId = null, int? maxPriority = null, string jobType = null, bool allEnv = false)
        {            
            var jobCollection = new JobDefCollection(context);
            // Sorting by Priority and then Id makes the order deterministic: lower priority values
            // come first, and equal priorities come in ascending id order.
            jobCollection.SortDescriptor.Add(ServicesEntities.JobDef, JobDefAttributes.Priority, SortOrder.Ascending);
            jobCollection.SortDescriptor.Add(ServicesEntities.JobDef, StandardAttributes.Id, SortOrder.Ascending);

            var mainCriteria = new Criteria();
            mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.State, states, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            if (!string.IsNullOrWhiteSpace(hostName))
            {
                Criteria hostCriteria = new Criteria();
                hostCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.ServiceHostname, hostName, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                // Jobs with an empty ServiceHostname also match any given host name. When hostName
                // is blank, no host name filter is added at all.
                hostCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.ServiceHostname, "", Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

                mainCriteria.Add(hostCriteria, Criteria.LogicalOperartors.And);
            }

            if (!allEnv)
            {
                // With no environment key, only jobs whose AppEnvKey is null or empty qualify.
                // With a key, only exact matches qualify, so jobs without a key are excluded.
                // Setting allEnv skips both checks.
                if (string.IsNullOrWhiteSpace(environmentKey))
                {
                    Criteria envCriteria = new Criteria();
                    envCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.AppEnvKey,
                                                  null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                    envCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.AppEnvKey, string.Empty,
                                                  Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

                    mainCriteria.Add(envCriteria, Criteria.LogicalOperartors.And);
                }
                else
                {
                    mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.AppEnvKey,
                                                   environmentKey,
                                                   Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
            }
            // A missing or zero hostId selects only jobs whose HostId is null or 0. A real hostId
            // also admits those unassigned jobs; for example, hostId 5 matches HostId 5, null or
            // 0, but not 6.
            if (!hostId.HasValue || hostId == 0)
            {
                Criteria hostIdCriteria = new Criteria();
                hostIdCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.HostId,
                                                 null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                hostIdCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.HostId,
                                                 0, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

                mainCriteria.Add(hostIdCriteria, Criteria.LogicalOperartors.And);
            }
            else
            {
                Criteria hostIdCriteria = new Criteria();
                hostIdCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.HostId,
                                                 hostId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                hostIdCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.HostId,
                                                 null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                hostIdCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.HostId,
                                                 0, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);

                mainCriteria.Add(hostIdCriteria, Criteria.LogicalOperartors.And);
            }

            // Jobs with no DelayedStartTime always pass this check. Delayed jobs pass only once
            // their time is at or before DateTime.UtcNow, so stored times are compared as UTC
            // values.
            Criteria timeCriteria = new Criteria();
            timeCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.DelayedStartTime, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            timeCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.DelayedStartTime, DateTime.UtcNow, 
                                            Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.Or);
            mainCriteria.Add(timeCriteria, Criteria.LogicalOperartors.And);
            // An inclusive upper bound: maxPriority 2 admits Priority 1 and 2 but not 3.
            if (maxPriority.HasValue)
            {
                mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.Priority, maxPriority.Value, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            }
            if (!string.IsNullOrWhiteSpace(jobType))
            {
                mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.Type, jobType, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }

            Status status = jobCollection.Load(mainCriteria, 0, maxJobs);
            if (status != Status.Success)
            {
                return null;
            }

            // The entries are copied into a new list before the tracker is stopped and the
            // collection is cleared, so the returned list still holds the JobDef objects.
            var result = jobCollection.ToList();
            jobCollection.Tracker.Stop();
            jobCollection.Clear();

            return result;
        }

        /// <summary>
        /// Counts JobDef rows that reference this scheduled definition's Id, without loading them.
        /// Returns true when at least one exists.
        /// </summary>
        internal static bool Exist(ScheduledJobDef scheduledJobDef)
        {
            JobDefCollection collection = new JobDefCollection(scheduledJobDef.Context);
            long count = collection.QueryCount(new Criterion(ServicesEntities.JobDef, JobDefAttributes.ScheduledJobDefId, scheduledJobDef.Id));
            return count > 0;
        }

        /// <summary>
        /// Returns ToProcess jobs of the given type that have a DelayedStartTime, latest delay
        /// first. A non-empty entityKey restricts the result to that entity, and timestamp keeps
        /// only delays strictly later than it. Returns null when loading fails.
        /// </summary>
        public static JobDefCollection GetAlreadyDelayedJobDef(string type, string entityKey, DateTime? timestamp, Context context)
        {
            var jobCollection = new JobDefCollection(context);
            jobCollection.SortDescriptor.Add(ServicesEntities.JobDef, JobDefAttributes.DelayedStartTime,
                                             SortOrder.Descending);

            var mainCriteria = new Criteria();
            mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.Type, type, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.State, JobState.ToProcess, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.DelayedStartTime, null, Criterion.Operators.IsNotNull),
                                           Criteria.LogicalOperartors.And);

            if (!string.IsNullOrEmpty(entityKey))
            {
                mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.EntityKey, entityKey, 
                                                Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }

            if (timestamp.HasValue)
            {
                mainCriteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.DelayedStartTime, timestamp.Value,
                                                Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.And);
            }

            Status status = jobCollection.Load(mainCriteria, 0, 0);
            if (status != Status.Success)
            {
                return null;
            }

            return jobCollection;
        }

        /// <summary>
        /// Returns true when at least one job for entityKey is in one of jobStates, optionally of
        /// jobType. Unlike GetAlreadyDelayedJobDef, entityKey is always compared with Equal, even
        /// when it is null or empty.
        /// </summary>
        public static bool HasJobs(string entityKey, JobState[] jobStates, Context context, string jobType = null)
        {
            JobDefCollection jobDef = new JobDefCollection(context);

            Criteria criteria = new Criteria();

            criteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.State, jobStates, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.EntityKey, entityKey, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (!string.IsNullOrWhiteSpace(jobType))
            {
                criteria.Add(new Criterion(ServicesEntities.JobDef, JobDefAttributes.Type,
                                           jobType, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }

            return jobDef.QueryCount(criteria) > 0;
        }

        #endregion

        #region - Properties -
        /// <summary>
        /// The "BTJobDef" logger is created on first access and reused afterwards.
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
