// Stand-in for Google.Apis.Calendar.v3.CalendarService (Google Calendar API v3 client, not served): the
// Calendar service on the served Google.Apis client library, with the events resource that the program uses.
using Google.Apis.Services;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService : BaseClientService
    {
        public CalendarService(Initializer initializer) : base(initializer)
        {
            Events = new EventsResource(this);
        }

        public override string Name => "calendar";

        public override string BaseUri => "https://www.googleapis.com/calendar/v3/";

        public override string BasePath => "calendar/v3/";

        public override System.Collections.Generic.IList<string> Features => new string[0];

        public virtual EventsResource Events { get; }

        /// <summary>OAuth 2.0 scopes of the Calendar API.</summary>
        public static class Scope
        {
            /// <summary>Full access to the user's calendars.</summary>
            public static string Calendar = "https://www.googleapis.com/auth/calendar";
        }
    }
}
