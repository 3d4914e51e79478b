// Stand-in for the phone service's client library (its push-notification subscription): no registry serves
// it, and the service's notification channel can't be had. A plain stand-in that lets the program's code
// run, written from the calls in OBVATO.Business.UI (BusinessConnectManager, JCBusinessConnectCallModel): a subscription to
// event filters is registered, renewed and removed here, without a server, and a payload handed to it
// (Notify) is raised as NotificationEvent when the subscription is registered and one of its filters
// matches the payload's event.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// A subscription to the events named by EventFilters. The events' messages are the payloads as
    /// JSON text (SubscriptionEventArgs.Message), as the callers read them.
    /// </summary>
    public class SubscriptionService
    {
        private readonly object m_lock = new object();

        internal SubscriptionService(bool rateLimited)
        {
            RateLimited = rateLimited;
            EventFilters = new List<string>();
            ExpiresIn = TimeSpan.FromMinutes(15);
        }

        public event EventHandler<SubscriptionEventArgs> ConnectEvent;
        public event EventHandler<SubscriptionEventArgs> DisconnectEvent;
        public event EventHandler<SubscriptionEventArgs> ErrorEvent;
        public event EventHandler<SubscriptionEventArgs> NotificationEvent;

        /// <summary>The event paths to receive; "~" in a path stands for the signed-in account or extension.</summary>
        public List<string> EventFilters { get; private set; }

        /// <summary>As the caller asked; the stand-in sends no requests, so there is nothing to limit.</summary>
        public bool RateLimited { get; private set; }

        /// <summary>The id of the registration; null while the subscription isn't registered.</summary>
        public string Id { get; private set; }

        /// <summary>How long a registration lasts before it is renewed.</summary>
        public TimeSpan ExpiresIn { get; set; }

        public DateTime? ExpirationTime { get; private set; }

        public bool Registered
        {
            get { return Id != null; }
        }

        /// <summary>
        /// Registers the subscription with its current filters and raises ConnectEvent; a registered one
        /// is renewed (same id).
        /// </summary>
        public void Register()
        {
            bool connected = false;
            lock (m_lock)
            {
                if (Id == null)
                {
                    Id = Guid.NewGuid().ToString();
                    connected = true;
                }
                ExpirationTime = DateTime.UtcNow + ExpiresIn;
            }
            if (connected)
                ConnectEvent?.Invoke(this, new SubscriptionEventArgs(Id));
        }

        /// <summary>Moves the expiration of a registered subscription; one that isn't registered is registered.</summary>
        public void Renew()
        {
            Register();
        }

        /// <summary>Ends the registration and raises DisconnectEvent; nothing is received after.</summary>
        public void Remove()
        {
            string id;
            lock (m_lock)
            {
                id = Id;
                Id = null;
                ExpirationTime = null;
            }
            if (id != null)
                DisconnectEvent?.Invoke(this, new SubscriptionEventArgs(id));
        }

        /// <summary>
        /// Hands a payload to the subscription, as the service's channel would: raised as NotificationEvent
        /// (its JSON text) when the subscription is registered and a filter matches its event; a
        /// registration past its expiration is renewed first.
        /// </summary>
        public void Notify(NotificationPayload payload)
        {
            if (payload == null || !Registered || !EventFilters.Any(x => Matches(x, payload.Event)))
                return;
            if (ExpirationTime < DateTime.UtcNow)
                Renew();

            string message = JsonConvert.SerializeObject(payload);
            NotificationEvent?.Invoke(this, new SubscriptionEventArgs(message));
        }

        /// <summary>
        /// An event matches a filter when their query parts are equal and the event's path ends with the
        /// filter's segments, a "~" of the filter matching any id.
        /// </summary>
        private static bool Matches(string filter, string eventPath)
        {
            if (filter == null || eventPath == null)
                return false;
            string[] filterParts = filter.Split(new[] { '?' }, 2);
            string[] eventParts = eventPath.Split(new[] { '?' }, 2);
            if (filterParts.Length != eventParts.Length || (filterParts.Length == 2 && filterParts[1] != eventParts[1]))
                return false;
            string[] filterSegments = filterParts[0].Split('/');
            string[] eventSegments = eventParts[0].Split('/');
            int offset = eventSegments.Length - filterSegments.Length;
            if (offset < 0)
                return false;
            for (int i = 0; i < filterSegments.Length; i++)
            {
                if (filterSegments[i] != "~" && filterSegments[i] != eventSegments[offset + i])
                    return false;
            }
            return true;
        }
    }
}
