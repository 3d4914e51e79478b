using System;

namespace OBVATO.Core
{
    /// <summary>
    /// Binds one subscriber's action and filter to events of type TEvent.
    /// </summary>
    internal class EventSubscription<TEvent> : IEventSubscription
            where TEvent : class, IEvent
    {
        /// <summary>
        /// Initializes an instance of type <see cref="EventSubscription{TEvent}"/>
        /// The new instance will be subscribed to the event with the specified action and filter.
        /// </summary>
        /// <param name="publishAction">The action to execute when the event is published.</param>
        /// <param name="eventFilter">The filter that decides whether the event is published to the subscriber.</param>
        /// <param name="token"></param>
        public EventSubscription(Action<TEvent> publishAction, Func<TEvent, bool> eventFilter, EventSubscriptionToken token)
        {
            // All three arguments are required, because the filter and action are called without
            // null checks.
            if (publishAction == null) throw new ArgumentNullException("publishAction");
            if (eventFilter == null) throw new ArgumentNullException("eventFilter");
            if (token == null) throw new ArgumentNullException("token");

            this.PublishAction = publishAction;
            this.EventFilter = eventFilter;
            this.Token = token;
        }

        /// <summary>
        /// Whether or not the subscriber should receive the event. This may be based on the event argument.
        /// </summary>
        /// <param name="ev">The argument associated with the event, should it be needed.</param>
        /// <returns>True if the subscriber should be given the event, false otherwise.</returns>
        public bool ShouldPublish(IEvent ev)
        {
            // Null events and events of another type are filtered out before the filter is called,
            // so the filter always receives a non-null TEvent.
            if (ev == null) return false;
            if (!typeof(TEvent).IsAssignableFrom(ev.GetType())) return false;

            return this.EventFilter(ev as TEvent);
        }

        /// <summary>
        /// Actually publish the event to the subscriber.
        /// </summary>
        /// <param name="ev">The argument for the event to be published.</param>
        public void Publish(IEvent ev)
        {
            // Unlike ShouldPublish, a wrong type throws here, so ShouldPublish should be called
            // first.
            if (!(ev is TEvent))
            {
                throw new ArgumentException("The event is not the correct type");
            }
            PublishAction(ev as TEvent);
        }
        public Func<TEvent, bool> EventFilter
        {
            get;
            private set;
        }

        public Action<TEvent> PublishAction
        {
            get;
            private set;
        }

        public EventSubscriptionToken Token
        {
            get;
            private set;
        }
    }
}
