using OBVATO.Core.DataObjects;
using System;
using System.Text;

namespace OBVATO.Core.MultiEntities
{
    [Serializable]
    public class ScheduleJobException : Exception
    {
        #region Contructors
            
        /// <summary>
        /// Passes a null message, so Exception falls back to its own generic text instead of a
        /// resource string.
        /// </summary>
        public ScheduleJobException() : this(null, null)
        {
        }

        public ScheduleJobException(string message) : this(message, null)
        {
        }

        public ScheduleJobException(string message, Exception inner)
            : base(message, inner)
        {
        }

        #endregion Contructors

        #region Public Static

        /// <summary>
        /// Create a <see cref="ScheduleJobException"/> instance from a <see cref="JobDef"/>
        /// </summary>
        /// <param name="jobDef">The jod definition</param>
        /// <returns>An instance of <see cref="ScheduleJobException"/> containg job type and job parameters</returns>
        public static ScheduleJobException CreateScheduleJobException(JobDef jobDef)
        {
            // Throws NullReferenceException if jobDef is null. The properties keep the raw values,
            // null or empty included, even though the message skips empty ones.
            string message = FormatMessage(jobDef);
            return new ScheduleJobException(message) { JobType = jobDef.Type, JobParameters = jobDef.Parameters };
        }

        #endregion Public Static

        #region Public Property

        /// <summary>
        /// Gets or sets the job type when the exception has raise
        /// </summary>
        public string JobType { get; set; }

        /// <summary>
        /// Gets or sets job parameters when the exception has raise
        /// </summary>
        public string JobParameters { get; set; }

        #endregion Public Property


        #region Private Method

        private static string FormatMessage(JobDef jobDef)
        {
            StringBuilder message = new StringBuilder(MutliEntitiesCoreStrings.ExcScheduleJob);
            // The additional-info header is written only when Type or Parameters has text. For
            // example, Type "Backup" with empty Parameters gives the base text, then the header
            // line, then a "Backup" line.
            if (!string.IsNullOrEmpty(jobDef.Type) || !string.IsNullOrEmpty(jobDef.Parameters))
            {
                message.AppendLine(MutliEntitiesCoreStrings.ExcScheduleJobAdditionInfo);
                if(!string.IsNullOrEmpty(jobDef.Type))
                    message.AppendLine(jobDef.Type);
                if (!string.IsNullOrEmpty(jobDef.Parameters))
                    message.AppendLine(jobDef.Parameters);
            }
            return message.ToString();

        }

        #endregion Private Method

    }

}
