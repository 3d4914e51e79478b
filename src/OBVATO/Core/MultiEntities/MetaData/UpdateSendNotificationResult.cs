/*
 * A serializable outcome of sending update notifications for one entity. It holds the result type,
 * the number of scheduled updates, the entity name and any error messages.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities.MetaData
{
    [Serializable]
    public class UpdateSendNotificationResult
    {
        public enum ResultsTypes
        {
            Successful,
            NoOutstandingApproval,
            ReadyForUpdateNotificationSent,
            SkippedEntity,
            SkippedDestination
        }
        /// <summary>
        /// When it is never set, this is Successful, because that is the first member with value 0.
        /// </summary>
        public ResultsTypes ResultType { get; set; }
        public int NumScheduledUpdates { get; set; }
        public string EntityName { get; set; }
        public List<string> ErrorMessages { get; set; } = new List<string>();
    }
}
