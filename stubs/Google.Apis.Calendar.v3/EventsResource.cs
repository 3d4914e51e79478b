// Stand-in for Google.Apis.Calendar.v3.EventsResource (Google Calendar API v3 client, not served): inserting
// and updating an event of a calendar, as requests of the served Google.Apis client library.
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Calendar.v3
{
    public class EventsResource
    {
        private readonly IClientService m_Service;

        public EventsResource(IClientService service)
        {
            m_Service = service;
        }

        public virtual InsertRequest Insert(Event body, string calendarId)
        {
            return new InsertRequest(m_Service, body, calendarId);
        }

        public virtual UpdateRequest Update(Event body, string calendarId, string eventId)
        {
            return new UpdateRequest(m_Service, body, calendarId, eventId);
        }

        public abstract class EventRequest : ClientServiceRequest<Event>
        {
            private readonly Event m_Body;

            /// <summary>Whom Google notifies of the change.</summary>
            public enum SendUpdatesEnum
            {
                [StringValue("all")]
                All,
                [StringValue("externalOnly")]
                ExternalOnly,
                [StringValue("none")]
                None,
            }

            protected EventRequest(IClientService service, Event body, string calendarId) : base(service)
            {
                m_Body = body;
                CalendarId = calendarId;
                InitParameters();
            }

            [RequestParameter("calendarId", RequestParameterType.Path)]
            public virtual string CalendarId { get; private set; }

            [RequestParameter("sendNotifications", RequestParameterType.Query)]
            public virtual bool? SendNotifications { get; set; }

            [RequestParameter("sendUpdates", RequestParameterType.Query)]
            public virtual SendUpdatesEnum? SendUpdates { get; set; }

            protected override object GetBody()
            {
                return m_Body;
            }

            protected override void InitParameters()
            {
                base.InitParameters();
                // Only these three parameters are registered, so only they can be sent; the
                // Calendar API's insert and update also accept query parameters such as
                // conferenceDataVersion, maxAttendees and supportsAttachments, which this stub
                // cannot send.
                RequestParameters.Add("calendarId", new Parameter { Name = "calendarId", IsRequired = true, ParameterType = "path" });
                RequestParameters.Add("sendNotifications", new Parameter { Name = "sendNotifications", IsRequired = false, ParameterType = "query" });
                RequestParameters.Add("sendUpdates", new Parameter { Name = "sendUpdates", IsRequired = false, ParameterType = "query" });
            }
        }

        public class InsertRequest : EventRequest
        {
            public InsertRequest(IClientService service, Event body, string calendarId) : base(service, body, calendarId)
            {
            }

            public override string MethodName => "insert";

            public override string HttpMethod => "POST";

            public override string RestPath => "calendars/{calendarId}/events";
        }

        public class UpdateRequest : EventRequest
        {
            public UpdateRequest(IClientService service, Event body, string calendarId, string eventId) : base(service, body, calendarId)
            {
                EventId = eventId;
                RequestParameters.Add("eventId", new Parameter { Name = "eventId", IsRequired = true, ParameterType = "path" });
            }

            [RequestParameter("eventId", RequestParameterType.Path)]
            public virtual string EventId { get; private set; }

            public override string MethodName => "update";

            public override string HttpMethod => "PUT";

            public override string RestPath => "calendars/{calendarId}/events/{eventId}";
        }
    }
}
