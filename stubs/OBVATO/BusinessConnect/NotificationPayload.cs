// Stand-in for the phone service's client library (the message of its push notifications): no registry
// serves it. Only the fields that OBVATO.Business.UI (BusinessConnectManager, JCBusinessConnectCallModel,
// BusinessConnectActiveCallView) reads, written from its calls; the JSON names are those of the fields
// (matched without regard to case).
using System;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// One notification of a subscription: the event path it was raised for (e.g.
    /// ".../extension/~/presence?detailedTelephonyState=true"), when it was raised and its body (for a
    /// detailed presence event, a DetailedPresenceEvent as JSON).
    /// </summary>
    public class NotificationPayload
    {
        public string Event { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>The body as the JSON reader gives it (its ToString() is the JSON text).</summary>
        public object Body { get; set; }
    }
}
