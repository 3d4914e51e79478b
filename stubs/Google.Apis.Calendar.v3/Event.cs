// Stand-in for the data classes of Google.Apis.Calendar.v3.Data (Google Calendar API v3 client, not served):
// the fields of an event that the program sends, named as the Calendar REST API names them in JSON.
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    public class Event : IDirectResponseSchema
    {
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        [JsonProperty("summary")]
        public virtual string Summary { get; set; }

        [JsonProperty("description")]
        public virtual string Description { get; set; }

        [JsonProperty("location")]
        public virtual string Location { get; set; }

        [JsonProperty("status")]
        public virtual string Status { get; set; }

        [JsonProperty("start")]
        public virtual EventDateTime Start { get; set; }

        [JsonProperty("end")]
        public virtual EventDateTime End { get; set; }

        [JsonProperty("endTimeUnspecified")]
        public virtual bool? EndTimeUnspecified { get; set; }

        [JsonProperty("attendees")]
        public virtual IList<EventAttendee> Attendees { get; set; }

        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    public class EventDateTime : IDirectResponseSchema
    {
        /// <summary>An all-day date, as yyyy-MM-dd.</summary>
        [JsonProperty("date")]
        public virtual string Date { get; set; }

        [JsonProperty("dateTime")]
        public virtual System.DateTime? DateTime { get; set; }

        [JsonProperty("timeZone")]
        public virtual string TimeZone { get; set; }

        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    public class EventAttendee : IDirectResponseSchema
    {
        [JsonProperty("email")]
        public virtual string Email { get; set; }

        [JsonProperty("displayName")]
        public virtual string DisplayName { get; set; }

        /// <summary>needsAction, declined, tentative or accepted.</summary>
        [JsonProperty("responseStatus")]
        public virtual string ResponseStatus { get; set; }

        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }
}
