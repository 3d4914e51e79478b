/*
 * Turns a set of entities into ScheduledUpdate records, each with a daily time window and a
 * destination environment, grouped by a batch key, and later turns the records that are due into
 * jobs. Scheduling saves one record per entity inside a storage transaction, then adds a
 * CHECK_UPDATE record for the batch, timed one hour after the latest window end. A poller loads
 * the Scheduled records whose window contains the current database time and drops those whose
 * dependency batch has not finished. CreateJobs then makes an update or check job for each one and
 * moves it to JobAdded. Records are linked only through their UpdateState, batch key and
 * dependency key.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Utilities.Extensions.ListExtension;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static OBVATO.Core.Storage.DbStorage;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public static class BTScheduledUpdate
    {
        /// <summary>
        /// Builds a new batch key from the current time and both environment keys, then schedules
        /// the source environment's entities under it. Only the source key is looked up; an unknown
        /// source gives EntityNotFound and nothing is saved.
        /// </summary>
        public static Status ScheduleEntities(string srcAppEnvKey, string destAppEnvKey, string dependencyBachKey, bool now, Context context)
        {
            var batchKey = ComputeBatchKey(srcAppEnvKey, destAppEnvKey);
            var appEnv = BTAppEnvironment.GetByKey(srcAppEnvKey, context);
            if (appEnv == null)
            {
                return Status.EntityNotFound; //source app env does not exist
            }

            return ScheduleEntities(appEnv, destAppEnvKey, now, batchKey, dependencyBachKey);
        }

        /// <summary>
        /// Keeps only active, Assigned entities that have no fixed version and are not JurisZone.
        /// It uses the source environment's Context for storage.
        /// </summary>
        public static Status ScheduleEntities(AppEnvironment srcAppEnv, string destAppEnvKey, bool now, string batchKey, string dependencyBachKey)
        {
            return ScheduleEntities(BTEntity.GetEntities(srcAppEnv, false).Where(x =>
                {
                    return x.IsActive && x.EntityState == EntityState.Assigned && x.FixedVersion == null && x.EntityType != EntityType.JurisZone;
                }), destAppEnvKey, srcAppEnv.Context, now, batchKey, dependencyBachKey);
        }

        /// <summary>
        /// EntityKey of the per-batch check record, which stands for no real entity:
        /// GetFromBatchKey and HasFinished leave it out, and CreateJobs sends it to
        /// CreateCheckUpdateJob.
        /// </summary>
        public const string c_CheckUpdateBatchEntityKey = "CHECK_UPDATE";
        /// <summary>
        /// Null or empty input returns NoError without opening a transaction. The loop and the
        /// check record share one Transaction call, and the first failing Save ends it with that
        /// status.
        /// </summary>
        public static Status ScheduleEntities(IEnumerable<Entity> entities, string destAppEnvKey, Context context, bool now = false, string batchKey = null, string dependencyBachKey = null, bool checkNewEntityStatusCanUpdate = false)
        {            
            if(entities == null || entities.Count() == 0)
            {
                return Status.NoError;
            }
            return context.Storage.Transaction(() =>
            {
                Status status = Status.NoError;
                // Taken once so that every window end in this call is measured from the same
                // midnight; lastDateToUpdate starts there and only grows.
                var now_today = DateTime.Today;
                var lastDateToUpdate = now_today;
                foreach (var entity in entities)
                {
                    // checkNewEntityStatusCanUpdate: only an entity in service (Assigned) is scheduled, not one being updated, deleted or not yet assigned.
                    if (checkNewEntityStatusCanUpdate && entity.EntityState != EntityState.Assigned)
                    {
                        continue;
                    }
                    var scheduledUpdate = new ScheduledUpdate(context);
                    scheduledUpdate.EntityKey = entity.Key;
                    // With now, the window starts at the current time of day and lasts 8 hours;
                    // for example, 14:30 gives 14:30 to 22:30. Otherwise the entity's hour values
                    // are used, so a start of 2 and a length of 3 give 02:00 to 05:00.
                    scheduledUpdate.StartHourUpdateWindow = now ? (DateTime.Now - DateTime.Today) : TimeSpan.FromHours(entity.StartHourUpdateWindow);
                    scheduledUpdate.UpdateWindowLength = now ? TimeSpan.FromHours(8) : TimeSpan.FromHours(entity.UpdateWindowLength);

                    if (!string.IsNullOrWhiteSpace(batchKey))
                    {
                        scheduledUpdate.UpdateBatchKey = batchKey;
                        // Window end as a date from today's midnight; a start of 22:00 with 4
                        // hours gives tomorrow 02:00, which then becomes lastDateToUpdate. It is
                        // tracked only for batches, because only batches get a check record.
                        var endHour = now_today.Add(scheduledUpdate.StartHourUpdateWindow).Add(scheduledUpdate.UpdateWindowLength);
                        if (endHour > lastDateToUpdate)
                        {
                            lastDateToUpdate = endHour;
                        }
                    }

                    scheduledUpdate.DestAppEnvKey = destAppEnvKey;
                    // Entities without metadata count as size 0, so they sort last within the same
                    // start hour in GetReadyScheduledUpdates.
                    scheduledUpdate.EntitySize = entity.EntityInfoMetadata != null ? entity.EntityInfoMetadata.DatabaseSize : 0;
                    scheduledUpdate.UpdateState = UpdateStates.Scheduled;

                    // With a dependency key, Filter holds this record back until HasFinished
                    // reports that batch as done.
                    if (!string.IsNullOrWhiteSpace(dependencyBachKey))
                    {
                        scheduledUpdate.DependsOnUpdateBatchKey = dependencyBachKey;
                    }

                    // On failure the remaining entities are not scheduled and no check record is
                    // added.
                    status = scheduledUpdate.Save();
                    if (status != Status.NoError)
                    {
                        return status;
                    }

                    // Notification jobs are created only for ForceUpdate entities, and their
                    // outcome is not checked.
                    if(entity.ForceUpdate)
                    {
                        CreateSendNotificationJobs(entity, scheduledUpdate);
                    }
                }

                //insert the calculator task at the end if it is a batch
                if (status == Status.NoError && !string.IsNullOrWhiteSpace(batchKey))
                {
                    status = ScheduleCheckUpdate(batchKey, destAppEnvKey, dependencyBachKey, lastDateToUpdate, context);
                }
                return status;
            });
        }

        /// <summary>
        /// Returns an empty collection when the module is missing or cannot run updates, but null
        /// when the load fails or no record is due, so callers meet both.
        /// </summary>
        public static IEnumerable<ScheduledUpdate> GetReadyScheduledUpdates(Context context)
        {
            ScheduledUpdateCollection scheduledUpdates = new ScheduledUpdateCollection(context);
            var bb = EntitiesModule.GetEntitiesModule(context);
            if (bb == null || !bb.GetCanRunUpdates())
            {
                return scheduledUpdates;
            }
            // Earliest window start first; among equal starts, the larger EntitySize comes first.
            scheduledUpdates.SortDescriptor.Add(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.StartHourUpdateWindow);
            scheduledUpdates.SortDescriptor.Add(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntitySize, SortOrder.Descending);

            //updates to tun now
            Criteria filterScheduledUpdate = new Criteria();
            filterScheduledUpdate.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState, UpdateStates.Scheduled));

            var storageMapping = context.Storage.GetAttributesMapping(MultiEntitiesEnum.ScheduledUpdate);
            var queryBuilder = context.Storage.CreateQueryBuilder();
            // A record is due while current_timestamp lies between current_date plus its start and
            // that point plus its length, with the upper bound excluded. A start of 02:00 with 3
            // hours matches from 02:00 until just before 05:00 each day.
            queryBuilder += " current_timestamp >= (current_date + " + storageMapping.Get(ScheduledUpdateAttributes.StartHourUpdateWindow) + ")";
            queryBuilder += " AND";
            queryBuilder += " current_timestamp < (current_date + " + storageMapping.Get(ScheduledUpdateAttributes.StartHourUpdateWindow) + " + " + storageMapping.Get(ScheduledUpdateAttributes.UpdateWindowLength) + ")";
            // The trailing semicolon is removed so the text can sit as a literal inside the
            // collection's own filter. It is attached with IsNotNull.
            var litteral = new Litteral(queryBuilder.CommandText.TrimEnd(';'));

            filterScheduledUpdate.Add(new Criterion(null, null, litteral, Criterion.Operators.IsNotNull));
            var status = scheduledUpdates.Load(filterScheduledUpdate, 0, 0);
            if (status != Status.NoError || scheduledUpdates.Count == 0)
            {
                return null;
            }           
           
            return Filter(scheduledUpdates);
        }

        /// <summary>
        /// Runs all job creation in one transaction and always returns NoError. A record whose job
        /// fails to save stays Scheduled, so a later poll can pick it up again while its window is
        /// still open.
        /// </summary>
        public static Status CreateJobs(IEnumerable<ScheduledUpdate> scheduledUpdates, Context context)
        {
            return context.Storage.Transaction(() =>
            {
                Status status = Status.NoError;
                var updateBathKeys = new HashSet<string>();
                foreach (var scheduledUpdate in scheduledUpdates)
                {
                    if(scheduledUpdate.EntityKey.Equals(c_CheckUpdateBatchEntityKey))
                    {
                        CreateCheckUpdateJob(scheduledUpdate);
                        continue;
                    }

                    #region update task
                    // An entity that throws on load or is null marks the record Failed. No job is
                    // made for it and its batch key is not collected.
                    Entity entity = null;
                    try
                    {
                        entity = BTEntity.Get(scheduledUpdate.EntityKey, context, true);
                    }
                    catch
                    {
                        entity = null;
                    }
                    if (entity == null)
                    {
                        scheduledUpdate.UpdateState = UpdateStates.Failed;
                        scheduledUpdate.Save();
                        continue;
                    }

                    UpdateEntityJobParams jobParam = new UpdateEntityJobParams();
                    jobParam.ScheduledUpdateId = scheduledUpdate.Id;
                    // The job's deadline is the window end counted from today; for example, a
                    // start of 02:00 with 3 hours gives today 05:00.
                    jobParam.EndTime = DateTime.Today + scheduledUpdate.StartHourUpdateWindow + scheduledUpdate.UpdateWindowLength;
                    JobDef job = new JobDef(context);
                    job.Parameters = JsonConvert.SerializeObject(jobParam);
                    job.HostId = 0;
                    job.EntityKey = scheduledUpdate.EntityKey;
                    job.AppEnvKey = scheduledUpdate.DestAppEnvKey;
                    job.JobVersion = entity.AppEnvRef.AppVersion;
                    job.Type = "UpdateEntityJob";
                    // Same priority value as the check job.
                    job.Priority = 3; //low
                    if (job.Save() == Status.NoError)
                    {
                        scheduledUpdate.UpdateState = UpdateStates.JobAdded;
                        scheduledUpdate.Save();
                        
                    }

                    // The batch key is collected even when the job save failed.
                    if(!string.IsNullOrWhiteSpace(scheduledUpdate.UpdateBatchKey))
                    {
                        updateBathKeys.Add(scheduledUpdate.UpdateBatchKey);
                    }
                    #endregion
                }
                //reschedule the calculator update task if necessary
                RescheduleCheckUpdateIfNecessary(context, updateBathKeys);
                return status;
            });
        }

        /// <summary>
        /// Gives timestamp, source key and destination key in that order only while neither
        /// environment key contains an underscore; each extra underscore adds a part.
        /// </summary>
        public static string[] ParseBatchKey(string batchKey)
        {
            //2015-11-17 14:07:58_SB345_SB404
            return batchKey.Split('_');
        }

        /// <summary>
        /// Counts rows of ScheduledUpdateReport through its own QueryCount.
        /// </summary>
        public static long GetScheduledUpdateReportCount(Context context)
        {
            var sr = new ScheduledUpdateReport(context);
            return sr.QueryCount();
        }

        /// <summary>
        /// Load takes offset before limit, the reverse of this method's parameters. Returns null on
        /// any load failure.
        /// </summary>
        public static ScheduledUpdateReport GetScheduledUpdateReportList(Context context, SortDescriptor sortDescriptor, int limit, int offset)
        {
            var sr = new ScheduledUpdateReport(context);
            sr.SortDescriptor = sortDescriptor;
            var status = sr.Load(null, offset, limit);
            if (status != Status.NoError)
            {
                return null;
            }
            return sr;
        }

        /// <summary>
        /// Deletes every record of the batch, the CHECK_UPDATE record included, since only the
        /// batch key is filtered. A blank key or null context returns ParameterNull.
        /// </summary>
        public static Status RemoveScheduleUpdates(string batchKey, Context context)
        {
            if (string.IsNullOrWhiteSpace(batchKey) || context == null)
            {
                return Status.ParameterNull;
            }

            var col = new ScheduledUpdateCollection(context);
            var status = col.Load(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey, batchKey));
            if (status != Status.NoError)
            {
                return status;
            }
            return col.Delete();
        }

        /// <summary>
        /// Counts real entity records of the batch that are not yet Updated, NoChange or Failed. A
        /// batch with no such records, or an unknown key, counts as finished.
        /// </summary>
        public static bool HasFinished(string batchKey, Context context)
        {
            int[] finishedStatuses = { (int)UpdateStates.Updated, (int)UpdateStates.NoChange, (int)UpdateStates.Failed };           
            var col = new ScheduledUpdateCollection(context);
            Criteria criteria = new Criteria();            

            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey, batchKey));
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey, c_CheckUpdateBatchEntityKey, Criterion.Operators.NotEqualTo));
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState, finishedStatuses, Criterion.Operators.NotIn));
            return col.QueryCount(criteria) == 0;
        }

        /// <summary>
        /// Reuses the batch's existing check record if one exists, otherwise creates one, and
        /// resets it to Scheduled with a one-hour window. A blank batch key does nothing and
        /// returns NoError.
        /// </summary>
        public static Status ScheduleCheckUpdate(string batchKey, string destAppEnvKey, string dependsOnBatchKey, DateTime last, Context context)
        {           
            if (string.IsNullOrWhiteSpace(batchKey))
            {
                return Status.NoError;
            }
            var su = GetCheckUpdateFromBatchKey(batchKey, context);
            if (su == null)
            {
                su = new ScheduledUpdate(context);
            }
            su.EntityKey = c_CheckUpdateBatchEntityKey;
            su.UpdateBatchKey = batchKey;
            su.DestAppEnvKey = destAppEnvKey;
            su.EntitySize = 0;
            su.DependsOnUpdateBatchKey = dependsOnBatchKey;
            su.UpdateState = UpdateStates.Scheduled;
            // The check runs one hour after the latest window end of the batch. Example: last =
            // today 23:30 gives a start of 00:30, kept as a time of day below 24h, which the SQL
            // window test adds to current_date.
            su.StartHourUpdateWindow = last.AddHours(1).TimeOfDay;
            su.UpdateWindowLength = TimeSpan.FromHours(1);

            return su.Save();
        }

        /// <summary>
        /// Returns the batch's real entity records as an array, or null when the load fails.
        /// </summary>
        public static IEnumerable<ScheduledUpdate> GetFromBatchKey(string batchKey, Context context)
        {
            var col = new ScheduledUpdateCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey, batchKey));
            var status = col.Load(criteria);
            if(status != Status.NoError)
            {
                return null;
            }
            return col.Where(x => x.EntityKey != c_CheckUpdateBatchEntityKey).ToArray();
        }

        /// <summary>
        /// Returns the batch's check record, the first one if several match, or null when none
        /// matches or the load fails.
        /// </summary>
        public static ScheduledUpdate GetCheckUpdateFromBatchKey(string batchKey, Context context)
        {
            var col = new ScheduledUpdateCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey, batchKey));
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey, c_CheckUpdateBatchEntityKey));
            var status = col.Load(criteria);
            if (status != Status.NoError)
            {
                return null;
            }
            return col.FirstOrDefault();
        }

        /// <summary>
        /// Returns the entity's first Scheduled record, or null. The load status is not checked;
        /// the result is whatever the collection holds first.
        /// </summary>
        public static ScheduledUpdate GetFromEntity(string entityKey, Context context)
        {
            var col = new ScheduledUpdateCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey, entityKey));
            criteria.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState, UpdateStates.Scheduled));
            var status = col.Load(criteria);
            return col.FirstOrDefault();
        }

        /// <summary>
        /// Local time to the second in invariant format, so two calls within the same second with
        /// the same keys produce the same batch key and share one check record.
        /// </summary>
        static string ComputeBatchKey(string srcAppEnvKey, string destAppEnvKey)
        {
            //2015-11-17 14:07:58_SB345_SB404
            return String.Format("{0}_{1}_{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), srcAppEnvKey, destAppEnvKey);
        }

        /// <summary>
        /// Runs one HasFinished count query per distinct dependency key. For example, A without a
        /// dependency, B depending on unfinished X and C depending on finished Y leaves A and C.
        /// </summary>
        static IEnumerable<ScheduledUpdate> Filter(ScheduledUpdateCollection updates)
        {
            //get the dependecies
            var dependencies = updates.Where(x => !string.IsNullOrWhiteSpace(x.DependsOnUpdateBatchKey)).DistinctBy(x => x.DependsOnUpdateBatchKey).Select(x => x.DependsOnUpdateBatchKey).ToArray();
            if (dependencies.Length == 0)
            {
                return updates.ToList();
            }

            HashSet<string> finishedDependencies = new HashSet<string>();
            foreach (var key in dependencies)
            {
                if (HasFinished(key, updates.Context))
                {
                    finishedDependencies.Add(key);
                }
            }

            return updates.Where(x => string.IsNullOrWhiteSpace(x.DependsOnUpdateBatchKey) || finishedDependencies.Contains(x.DependsOnUpdateBatchKey)).ToList();
        }

        /// <summary>
        /// Unlike the update job, the check job sets no EntityKey, AppEnvKey or JobVersion. The
        /// record moves to JobAdded only if the job saves.
        /// </summary>
        static void CreateCheckUpdateJob(ScheduledUpdate scheduledUpdate)
        {
            CheckUpdateEntityJobParams jobParam = new CheckUpdateEntityJobParams();
            jobParam.ScheduledUpdateId = scheduledUpdate.Id;
            JobDef job = new JobDef(scheduledUpdate.Context);
            job.Parameters = JsonConvert.SerializeObject(jobParam);
            job.Type = "CheckUpdateEntityJob";
            job.Priority = 3;
            var status = job.Save();
            if (status == Status.NoError)
            {
                scheduledUpdate.UpdateState = UpdateStates.JobAdded;
                scheduledUpdate.Save();
            }
        }

        /// <summary>
        /// Only a check record that is already Updated goes back to Scheduled, so the batch is
        /// checked again after its newly queued jobs. Missing check records and those in other
        /// states are left alone.
        /// </summary>
        static void RescheduleCheckUpdateIfNecessary(Context context, HashSet<string> updateBatchKeys)
        {
            foreach(var batchKey in updateBatchKeys)
            {
                var su = GetCheckUpdateFromBatchKey(batchKey, context);
                if(su == null)
                {
                    continue;
                }
                if(su.UpdateState == UpdateStates.Updated)
                {
                    su.UpdateState = UpdateStates.Scheduled;
                    su.Save();
                }
            }
        }

        /// <summary>
        /// Passes both objects to BTJobDef, which creates the notification jobs.
        /// </summary>
        static void CreateSendNotificationJobs(Entity entity, ScheduledUpdate scheduledUpdate)
        {
            BTJobDef.CreateUpdateSendNotificationJobs(entity, scheduledUpdate);
        }
    }
}
