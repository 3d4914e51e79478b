/*
 * Totals for one update run: created, updated, failed and skipped counts, timeouts, error details
 * and a list of per-record outcomes. ScheduledUpdate.AddResult uses the Timestamp to work out
 * TimeTaken when the caller leaves it unset.
 */
using System;
using System.Collections.Generic;
using OBVATO.Utilities.Serialization;

namespace OBVATO.Core.MultiEntities.MetaData
{
    [Serializable]
    public partial class UpdateResultMetadata : JsonObject
    {
        #region Constructor

        public UpdateResultMetadata()
        {
        }

        #endregion Constructor

        #region Properties

        // For Informational Purposes only, do not use as real timestamp
        private DateTime m_timestamp = DateTime.Now;
        public DateTime Timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        /// <summary>
        /// A null value here is what causes AddResult to compute the elapsed time itself.
        /// </summary>
        public TimeSpan? TimeTaken { get; set; }

        public int NumCreated { get; set; }
        public int NumUpdated { get; set; }
        public int NumFailed { get; set; }
        public int NumSkipped { get; set; }

        public string BatchKey {get;set;}

        public int TimeoutCount { get; set; }

        public string ErrorMessage { get; set; }
        public string ErrorStackTrace { get; set; }

        /// <summary>
        /// Starts as an empty list, so records can be added without a null check unless a caller
        /// assigns null.
        /// </summary>
        public List<UpdateRecordMetaData> Records { get; set; } = new List<UpdateRecordMetaData>();

        #endregion Properties

    }
}
