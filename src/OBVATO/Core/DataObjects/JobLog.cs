/*
 * Holds one job-run record as plain attribute-backed properties, with no validation and no lazy
 * references. It keeps the entity key and job type, the parameters as one string, the host that
 * ran the job, the outcome as a number plus a message, the trial count, the program version and
 * three timestamps. Every getter reads the attribute collection and every setter goes through
 * SetAttribute, so nothing is cached here and a value just set is read back at once.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The record of one run of a job (Job.AddJobLog): what ran, for which entity, on which host,
    /// with which result, when, and by which version of the program.
    /// </summary>
    public class JobLog : BusinessObject
    {
        public JobLog(Context context = null) : base(context)
        {
        }

        public JobLog(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JobLog(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJobLog(Context.Storage);
        }

        public string EntityKey
        {
            get { return Attributes[JobLogAttributes.EntityKey] as string; }
            set { SetAttribute(JobLogAttributes.EntityKey, value); }
        }

        public string ServiceHostname
        {
            get { return Attributes[JobLogAttributes.ServiceHostname] as string; }
            set { SetAttribute(JobLogAttributes.ServiceHostname, value); }
        }

        public string Type
        {
            get { return Attributes[JobLogAttributes.Type] as string; }
            set { SetAttribute(JobLogAttributes.Type, value); }
        }

        /// <summary>
        /// The parameters are kept as one string; any structure inside it is up to whoever writes
        /// it.
        /// </summary>
        public string JobParameters
        {
            get { return Attributes[JobLogAttributes.JobParameters] as string; }
            set { SetAttribute(JobLogAttributes.JobParameters, value); }
        }

        /// <summary>
        /// The Status of the run, as its number.
        /// </summary>
        public int Result
        {
            // The caller converts its Status to the number before assigning, and reading gives the
            // number back, not a Status.
            get { return Attributes[JobLogAttributes.Result].CastTo<int>(); }
            set { SetAttribute(JobLogAttributes.Result, value); }
        }

        public string ResultMessage
        {
            get { return Attributes[JobLogAttributes.ResultMessage] as string; }
            set { SetAttribute(JobLogAttributes.ResultMessage, value); }
        }

        public int NumberOfTrials
        {
            // Holds whatever count the caller sets; nothing in this class raises it.
            get { return Attributes[JobLogAttributes.NumberOfTrials].CastTo<int>(); }
            set { SetAttribute(JobLogAttributes.NumberOfTrials, value); }
        }

        public string ProcessorVersion
        {
            get { return Attributes[JobLogAttributes.ProcessorVersion] as string; }
            set { SetAttribute(JobLogAttributes.ProcessorVersion, value); }
        }

        /// <summary>
        /// When the job was created (queued).
        /// </summary>
        public DateTime CreatedOn
        {
            get { return Attributes[JobLogAttributes.CreatedOn].CastTo<DateTime>(); }
            set { SetAttribute(JobLogAttributes.CreatedOn, value); }
        }

        public DateTime JobStartTime
        {
            // Together with CreatedOn these give waiting and running time: created at 10:00,
            // started at 10:02 and ended at 10:05 means 2 minutes queued and 3 minutes running.
            get { return Attributes[JobLogAttributes.JobStartTime].CastTo<DateTime>(); }
            set { SetAttribute(JobLogAttributes.JobStartTime, value); }
        }

        public DateTime JobEndTime
        {
            get { return Attributes[JobLogAttributes.JobEndTime].CastTo<DateTime>(); }
            set { SetAttribute(JobLogAttributes.JobEndTime, value); }
        }
    }
}
