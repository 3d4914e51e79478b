/*
 * Provides the base for background jobs described by a JobDef. Execute marks the job Processing,
 * counts the attempt, saves, and runs the subclass's DoExecute. Depending on the outcome and
 * CanRetry, it then either puts the definition back in the queue or writes a JobLog and deletes
 * the definition. Subclasses supply DoExecute, which returns a status and a message.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core
{
    public abstract class Job
    {
        private DateTime m_StartTime;
        /// <summary>
        /// Static, so it is shared by all jobs and computed once from the executing assembly's file
        /// version.
        /// </summary>
        private static string s_ProcessorVersion = null;
        private Logger m_logger;

        public Job(JobDef jobDef, int maxNumberOfTrials)
        {
            this.MaxNumberOfTrials = maxNumberOfTrials;
            this.JobDefinition = jobDef;
        }

        public void Execute(CancellationToken cancelToken)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, nameof(Execute)))
            {
                // The start time comes from the storage clock and later becomes JobStartTime in
                // the log.
                m_StartTime = JobDefinition.Context.Storage.GetCurrentTime();

                this.JobDefinition.JobState = JobState.Processing;
                // The count is incremented before the run so that CanRetry sees this attempt. For
                // example, with MaxNumberOfTrials 3, the third failure leaves NumberOfTrials at 3,
                // 3 < 3 is false, and the job is logged and deleted.
                this.JobDefinition.NumberOfTrials++;
                // Save failures are only logged as warnings, and the job still runs.
                if (this.JobDefinition.Save() != Status.Success)
                {
                    logger.Warn("Unable to save job definition");
                }

                var result = this.DoExecute(cancelToken);

                // Successes are never retried. A retryable failure goes back to ToProcess and
                // keeps its definition, and no JobLog is written for that attempt.
                if (result.Item1 != Status.Success && this.CanRetry(result.Item1))
                {
                    this.JobDefinition.JobState = JobState.ToProcess;

                    if (this.JobDefinition.Save() != Status.Success)
                    {
                        logger.Warn("Unable to save job definition");
                    }

                    return;
                }

                this.AddJobLog(result.Item1, result.Item2, this.JobDefinition);

                if (this.JobDefinition.Delete() != Status.Success)
                {
                    logger.Warn("Unable to delete job definition");
                }
            }
        }

        /// <summary>
        /// MoreObjectAvailable is always retryable, whatever the trial count.
        /// </summary>
        public virtual bool CanRetry(Status status)
        {
            return this.JobDefinition.NumberOfTrials < this.MaxNumberOfTrials || status == Status.MoreObjectAvailable;
        }

        protected abstract Tuple<Status, string> DoExecute(CancellationToken cancelToken);

        public JobDef JobDefinition { get; set; }

        protected int MaxNumberOfTrials { get; set; }

        /// <summary>
        /// When useCurrentTimeAsStart is true, start and end are both the current storage time.
        /// Otherwise the start is the time captured by Execute. Record fields come from jobDef,
        /// while the failure message reads JobDefinition.
        /// </summary>
        public void AddJobLog(Status status, string message, JobDef jobDef, bool useCurrentTimeAsStart = false)
        {
            if (status != Status.Success)
            {
                Log.Error("Job #{0} of type {1} failed with parameters: {2}", JobDefinition.Id, this.JobDefinition.Type, JobDefinition.Parameters);
            }

            DateTime endTime = JobDefinition.Context.Storage.GetCurrentTime();

            var jobLog = new JobLog(jobDef.Context)
            {
                EntityKey = jobDef.EntityKey,
                ServiceHostname = jobDef.ServiceHostname,
                Type = jobDef.Type,
                JobParameters = jobDef.Parameters,
                Result = (int)status,
                ResultMessage = message,
                NumberOfTrials = jobDef.NumberOfTrials,
                CreatedOn = jobDef.CreationTimestamp.GetValueOrDefault(),
                JobStartTime = useCurrentTimeAsStart ? endTime : m_StartTime,
                JobEndTime = endTime,
                ProcessorVersion = GetProcessorVersion()
            };

            if (jobLog.Save() != Status.Success)
            {
                Log.Warn("Unable to save job log.");
            }
        }

        private string GetProcessorVersion()
        {
            if (s_ProcessorVersion == null)
            {
                s_ProcessorVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToVersion(false, true).ToString(false);
            }

            return s_ProcessorVersion;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("Job");
                }

                return m_logger;
            }
        }
    }
}
