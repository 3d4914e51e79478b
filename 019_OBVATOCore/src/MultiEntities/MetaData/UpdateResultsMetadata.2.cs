using System;
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities.MetaData
{
    /// <summary>
    /// A plain list of update results. No factory is registered for it here.
    /// </summary>
    public class UpdateResultsMetadata : List<UpdateResultMetadata>
    {
    }

    public class UpdateResultMetadata 
    {
        public DateTime Timestamp { get; set; }
        public UpdateResultStatus Status { get; set; }
        /// <summary>
        /// Null when no duration was recorded for this update.
        /// </summary>
        public TimeSpan? TimeTaken { get; set; }
        public string Message { get; set; }
    }
}
