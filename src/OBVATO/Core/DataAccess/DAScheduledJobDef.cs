/*
 * Converts the Schedule attribute between the JSON text stored in the row and a JobSchedule
 * object, and leaves every other attribute to the base conversions. ToAttribute parses the text
 * and FromAttribute serializes it back.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.JobScheduler;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access for the scheduled job definitions; the schedule is JSON in the row and a
    /// JobSchedule in the object.
    /// </summary>
    internal class DAScheduledJobDef : DataAccessBase
    {
        public DAScheduledJobDef(DbStorage storage) : base(ServicesEntities.ScheduledJobDef, storage) { }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ScheduledJobDefAttributes.Schedule))
            {
                string json = value.CastTo<String>();
                // Null or empty text becomes a null schedule and never reaches the JSON parser.
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<JobSchedule>(json);
            }
            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ScheduledJobDefAttributes.Schedule))
                return value == null ? null : JsonConvert.SerializeObject(value, Formatting.None);
            return base.FromAttribute(attribute, value);
        }
    }
}
