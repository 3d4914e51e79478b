using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.JobScheduler;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A job that runs on a schedule for an entity: when it is due (NextRunTime), BTScheduledJobDef
    /// queues a JobDef of its type and parameters, then schedules its next run.
    /// </summary>
    public class ScheduledJobDef : BusinessObject
    {
        public ScheduledJobDef(Context context = null) : base(context)
        {
        }

        public ScheduledJobDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ScheduledJobDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAScheduledJobDef(Context.Storage);
        }

        public override string ToString()
        {
            return Type ?? string.Empty;
        }

        public string EntityKey
        {
            get { return Attributes[ScheduledJobDefAttributes.EntityKey] as string; }
            set { SetAttribute(ScheduledJobDefAttributes.EntityKey, value); }
        }

        /// <summary>
        /// The type of the jobs it queues.
        /// </summary>
        public string Type
        {
            get { return Attributes[ScheduledJobDefAttributes.Type] as string; }
            set { SetAttribute(ScheduledJobDefAttributes.Type, value); }
        }

        /// <summary>
        /// The parameters of the jobs it queues, as JSON.
        /// </summary>
        public string JobParameters
        {
            get { return Attributes[ScheduledJobDefAttributes.JobParameters] as string; }
            set { SetAttribute(ScheduledJobDefAttributes.JobParameters, value); }
        }

        public JobSchedule Schedule
        {
            get { return Attributes[ScheduledJobDefAttributes.Schedule] as JobSchedule; }
            set { SetAttribute(ScheduledJobDefAttributes.Schedule, value); }
        }

        /// <summary>
        /// When it is next due; null when it is not scheduled any more.
        /// </summary>
        public DateTime? NextRunTime
        {
            get { return Attributes[ScheduledJobDefAttributes.NextRunTime].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ScheduledJobDefAttributes.NextRunTime, value); }
        }

        public string AppEnvKey
        {
            get { return Attributes[ScheduledJobDefAttributes.AppEnvKey] as string; }
            set { SetAttribute(ScheduledJobDefAttributes.AppEnvKey, value); }
        }

        public DateTime? EndsOn
        {
            get { return Attributes[ScheduledJobDefAttributes.EndsOn].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ScheduledJobDefAttributes.EndsOn, value); }
        }

        /// <summary>
        /// The priority of the jobs it queues (lower first).
        /// </summary>
        public int Priority
        {
            get { return Attributes[ScheduledJobDefAttributes.Priority].CastTo<int>(); }
            set { SetAttribute(ScheduledJobDefAttributes.Priority, value); }
        }
    }
}
