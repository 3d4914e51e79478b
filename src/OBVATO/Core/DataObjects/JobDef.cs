using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A job for the services: its type, its parameters (JSON), the state of its processing and its result, the host and service that take it, the entity and application environment it runs for, its priority (lower first) and the time before which it must not start.
    /// </summary>
    public class JobDef : BusinessObject
    {
        public JobDef(Context context = null) : base(context)
        {
        }

        public JobDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JobDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJobDef(Context.Storage);
        }

        public override string ToString()
        {
            return Type ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The kind of job (the name the services know it by).
        /// </summary>
        public string Type
        {
            get { return Attributes[JobDefAttributes.Type] as string; }
            set { SetAttribute(JobDefAttributes.Type, value); }
        }

        /// <summary>
        /// The parameters of the job, as JSON.
        /// </summary>
        public string Parameters
        {
            get { return Attributes[JobDefAttributes.Parameters] as string; }
            set { SetAttribute(JobDefAttributes.Parameters, value); }
        }

        public JobState State
        {
            get { return Attributes[JobDefAttributes.State].CastTo<JobState>(); }
            set { SetAttribute(JobDefAttributes.State, value); }
        }

        /// <summary>
        /// The result of the processing.
        /// </summary>
        public Status Status
        {
            get { return Attributes[JobDefAttributes.Status].CastTo<Status>(); }
            set { SetAttribute(JobDefAttributes.Status, value); }
        }

        public string ResultMessage
        {
            get { return Attributes[JobDefAttributes.ResultMessage] as string; }
            set { SetAttribute(JobDefAttributes.ResultMessage, value); }
        }

        /// <summary>
        /// The host that takes the job (0: any).
        /// </summary>
        public int HostId
        {
            get { return Attributes[JobDefAttributes.HostId].CastTo<int>(); }
            set { SetAttribute(JobDefAttributes.HostId, value); }
        }

        public int NumberOfTrials
        {
            get { return Attributes[JobDefAttributes.NumberOfTrials].CastTo<int>(); }
            set { SetAttribute(JobDefAttributes.NumberOfTrials, value); }
        }

        public string ServiceHostname
        {
            get { return Attributes[JobDefAttributes.ServiceHostname] as string; }
            set { SetAttribute(JobDefAttributes.ServiceHostname, value); }
        }

        public string EntityKey
        {
            get { return Attributes[JobDefAttributes.EntityKey] as string; }
            set { SetAttribute(JobDefAttributes.EntityKey, value); }
        }

        public string AppEnvKey
        {
            get { return Attributes[JobDefAttributes.AppEnvKey] as string; }
            set { SetAttribute(JobDefAttributes.AppEnvKey, value); }
        }

        /// <summary>
        /// The version of the program that must run the job.
        /// </summary>
        public Version JobVersion
        {
            get { return Attributes[JobDefAttributes.JobVersion] as Version; }
            set { SetAttribute(JobDefAttributes.JobVersion, value); }
        }

        /// <summary>
        /// The scheduled job that created it.
        /// </summary>
        public int? ScheduledJobDefId
        {
            get { return Attributes[JobDefAttributes.ScheduledJobDefId].CastTo<int?>(); }
            set { SetNullableAttribute(JobDefAttributes.ScheduledJobDefId, value); }
        }

        /// <summary>
        /// Lower values are taken first.
        /// </summary>
        public int Priority
        {
            get { return Attributes[JobDefAttributes.Priority].CastTo<int>(); }
            set { SetAttribute(JobDefAttributes.Priority, value); }
        }

        /// <summary>
        /// The job is not started before that time.
        /// </summary>
        public DateTime? DelayedStartTime
        {
            get { return Attributes[JobDefAttributes.DelayedStartTime].CastTo<DateTime?>(); }
            set { SetNullableAttribute(JobDefAttributes.DelayedStartTime, value); }
        }

        /// <summary>
        /// The state of the processing (State, by the name the job runners give it).
        /// </summary>
        public JobState JobState
        {
            get { return State; }
            set { State = value; }
        }

        /// <summary>
        /// The delay before the job may start, in milliseconds from now (sets DelayedStartTime);
        /// read, what is left of it (0 when it may start).
        /// </summary>
        public int DelayedStartMs
        {
            get { return DelayedStartTime.HasValue ? Math.Max(0, (int)(DelayedStartTime.Value - DateTime.Now).TotalMilliseconds) : 0; }
            set { DelayedStartTime = value > 0 ? DateTime.Now.AddMilliseconds(value) : (DateTime?)null; }
        }

        /// <summary>
        /// When the job was created.
        /// </summary>
        public DateTime? CreationTimestamp
        {
            get { return CreatedOn; }
        }

        #endregion
    }
}
