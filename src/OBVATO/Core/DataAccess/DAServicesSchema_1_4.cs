using System;
using OBVATO.Core.DataAccess.Schema.Services;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.4 of the "services" schema: the tables of the job log, the scheduled job
    /// definitions and the alerts, and the queued jobs' columns that the earlier steps do not map.
    /// Their script is ServicesSchemaRes_1_4.tables, with the columns mapped here.
    /// </summary>
    internal class DAServicesSchema_1_4 : DAServicesSchema_1_3
    {
        public DAServicesSchema_1_4(DbStorage storage)
            : this(new Version(1, 4), storage)
        {
        }

        public DAServicesSchema_1_4(Version version, DbStorage storage)
            : base(version, storage)
        {
            RegisterTable(ServicesEntities.JobLog, "services.job_log", BuildJobLogMapping);
            RegisterTable(ServicesEntities.ScheduledJobDef, "services.scheduled_job_def", BuildScheduledJobDefMapping);
            RegisterTable(ServicesEntities.Alert, "services.alert", BuildAlertMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + ServicesSchemaRes_1_4.tables;
        }

        /// <summary>
        /// The queued jobs also keep their firm, environment, version, priority, delayed start and
        /// the scheduled job that queued them.
        /// </summary>
        protected override void BuildJobDefMapping(StorageAttributesMapper mapper)
        {
            base.BuildJobDefMapping(mapper);
            mapper.AddMapping(JobDefAttributes.EntityKey, "entity_key");
            mapper.AddMapping(JobDefAttributes.JobVersion, "job_version");
            mapper.AddMapping(JobDefAttributes.ScheduledJobDefId, "scheduled_job_def_id");
            mapper.AddMapping(JobDefAttributes.AppEnvKey, "app_env_key");
            mapper.AddMapping(JobDefAttributes.Priority, "priority");
            mapper.AddMapping(JobDefAttributes.DelayedStartTime, "delayed_start_time");
        }

        /// <summary>
        /// One row a job run: the job's own columns as job_def names them, with the processor
        /// version and the run's start and end.
        /// </summary>
        protected virtual void BuildJobLogMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(JobLogAttributes.EntityKey, "entity_key");
            mapper.AddMapping(JobLogAttributes.ServiceHostname, "service_hostname");
            mapper.AddMapping(JobLogAttributes.Type, "type");
            mapper.AddMapping(JobLogAttributes.JobParameters, "job_parameters");
            mapper.AddMapping(JobLogAttributes.Result, "result");
            mapper.AddMapping(JobLogAttributes.ResultMessage, "result_message");
            mapper.AddMapping(JobLogAttributes.NumberOfTrials, "number_of_trials");
            mapper.AddMapping(JobLogAttributes.ProcessorVersion, "processor_version");
            mapper.AddMapping(JobLogAttributes.CreatedOn, "created_on");
            mapper.AddMapping(JobLogAttributes.JobStartTime, "job_start_time");
            mapper.AddMapping(JobLogAttributes.JobEndTime, "job_end_time");
        }

        /// <summary>
        /// A job that runs on a schedule (the schedule as JSON text, see DAScheduledJobDef).
        /// </summary>
        protected virtual void BuildScheduledJobDefMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(ScheduledJobDefAttributes.EntityKey, "entity_key");
            mapper.AddMapping(ScheduledJobDefAttributes.Type, "type");
            mapper.AddMapping(ScheduledJobDefAttributes.JobParameters, "job_parameters");
            mapper.AddMapping(ScheduledJobDefAttributes.Schedule, "schedule");
            mapper.AddMapping(ScheduledJobDefAttributes.NextRunTime, "next_run_time");
            mapper.AddMapping(ScheduledJobDefAttributes.AppEnvKey, "app_env_key");
            mapper.AddMapping(ScheduledJobDefAttributes.EndsOn, "ends_on");
            mapper.AddMapping(ScheduledJobDefAttributes.Priority, "priority");
        }

        /// <summary>
        /// An alert with the tracking columns (BTAlert reads the alerts not deleted).
        /// </summary>
        protected virtual void BuildAlertMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(AlertAttributes.SystemId, "system_id");
            mapper.AddMapping(AlertAttributes.Title, "title");
            mapper.AddMapping(AlertAttributes.State, "state");
            mapper.AddMapping(AlertAttributes.Parameters, "parameters");
        }
    }
}
