/*
 * Flattens audit log entries and their per-property change details into plain model objects,
 * copying each field and storing the action enum as its integer value. ToModel on an entry calls
 * the detail ToModel for each child and sends the entry's action timestamp through
 * ExtractTimeStampe to get UTC. The storage class serializes these models and maps them back
 * itself on read.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Linq;
using System.Globalization;

namespace OBVATO.Core.Types
{
    public static class BusinessObjectLoggingExtensions
    {
        /// <summary>
        /// addDetails decides whether child detail rows are copied. When it is false, or Detail is
        /// null or empty, Details is null rather than an empty list, so the stored document carries
        /// no details.
        /// </summary>
        public static BusinessObjectLoggingModel ToModel(this BusinessObjectLogging businessObjectLogging, bool addDetails)
        {
            return new BusinessObjectLoggingModel
            {
                RefId = businessObjectLogging.Id,
                ObjectClassId = businessObjectLogging.ObjectClassId,
                ObjectClassLabel = businessObjectLogging.ObjectClassLabel,
                ObjectId = businessObjectLogging.ObjectId,
                ObjectLabel = businessObjectLogging.ObjectLabel,
                ActionId = (int)businessObjectLogging.Action,
                ActionLabel = businessObjectLogging.ActionLabel,
                TimestampUTC = ExtractTimeStampe(businessObjectLogging.ActionTimestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)),
                UserName = businessObjectLogging.UserName,
                ParentObjectClassId = businessObjectLogging.ParentObjectClassId,
                ParentObjectClassLabel = businessObjectLogging.ParentObjectClassLabel,
                ParentObjectId = businessObjectLogging.ParentObjectId,
                ParentObjectLabel = businessObjectLogging.ParentObjectLabel,
                Details = (addDetails && businessObjectLogging.Detail != null && businessObjectLogging.Detail.Count > 0) ? businessObjectLogging.Detail.Select(x => x.ToModel()).ToList() : null,

            
            };
        }

        private static LoggingActions GetAction(int actionId)
        {
            LoggingActions action = LoggingActions.Undefined;
            try
            {
                action = (LoggingActions)actionId;
            }
            catch { }

            return action;
        }

        /// <summary>
        /// Parses the text with the exact format it was written in. The text has no offset, so the
        /// parsed value has an unspecified kind and ConvertTimeToUtc treats it as wall-clock time
        /// in the machine's local zone: 10:15:30.123 at UTC+2 becomes 08:15:30.123 UTC. A local
        /// time skipped by a daylight-saving jump makes ConvertTimeToUtc throw.
        /// </summary>
        private static DateTime ExtractTimeStampe(string timestamp)
        {
            DateTime.TryParseExact(timestamp, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var localTime);
            var utc = TimeZoneInfo.ConvertTimeToUtc(localTime, TimeZoneInfo.Local);

            return utc;
        }
    }

    /// <summary>
    /// Flat shape of one property change inside an audit entry. ObjectClassId is nullable, while
    /// ObjectId, PropertyId and ActionId are zero when unset.
    /// </summary>
    public class BusinessObjectLoggingDetailModel
    {
        public int RefId { get; set; }
        public string ObjectClassLabel { get; set; }
        public string PropertyName { get; set; }
        public string ActionLabel { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set;  }
        public int? ObjectClassId { get; set; }
        public int ObjectId { get; set; }
        public int PropertyId { get; set; }
        public int ActionId { get; set; }
    }

    public static class BusinessObjectLoggingDetailExtensions
    {
        /// <summary>
        /// Copies the detail field for field and stores the action as its integer enum value; no
        /// timestamp or nesting is involved.
        /// </summary>
        public static BusinessObjectLoggingDetailModel ToModel(this BusinessObjectLoggingDetail businessObjectLogging)
        {
            return new BusinessObjectLoggingDetailModel
            {
                RefId = businessObjectLogging.Id,
                ObjectClassId = businessObjectLogging.ObjectClassId,
                ObjectClassLabel = businessObjectLogging.ObjectClassLabel,
                ObjectId = businessObjectLogging.ObjectId,
                PropertyId = businessObjectLogging.PropertyId,
                PropertyName = businessObjectLogging.PropertyName,
                ActionId = (int)businessObjectLogging.Action,
                ActionLabel = businessObjectLogging.ActionLabel,
                OldValue = businessObjectLogging.OldValue,
                NewValue = businessObjectLogging.NewValue
            };
        }

        private static LoggingActions GetAction(int actionId)
        {
            LoggingActions action = LoggingActions.Undefined;
            try
            {
                action = (LoggingActions)actionId;
            }
            catch { }

            return action;
        }
    }
}
