using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core
{
  /// <summary>
  /// All access to m_Subscriptions happens under m_SubscriptionsLock.
  /// </summary>
  public class EventBus : Singleton<EventBus>
  {
    private List<IEventSubscription> m_Subscriptions = new List<IEventSubscription>();
    private readonly object m_SubscriptionsLock = new object();

    private EventBus()
    {

    }

    ///<summary>
    /// Subscribes an action to the event, then returns an instance of
    /// EventSubscriptionToken - which is required to unsubscribe your
    /// action from the event.
    ///</summary>
    ///<param name="publishAction">
    /// The action to publish when the event is raised.  The action must take
    /// a TEvent as a parameter.
    ///</param>
    ///<returns>An EventSubscriptionToken</returns>
    public EventSubscriptionToken Subscribe<TEvent>(Action<TEvent> publishAction) where TEvent : class, IEvent
    {
      // This filter accepts every event, so the action always runs.
      return Subscribe(publishAction, (e) => { return true; });
    }

    ///<summary>
    /// Subscribes an action to the event uses the passed filter, then
    /// returns an instance of EventSubscriptionToken - which is required to
    /// unsubscribe your action from the event.
    ///</summary>
    ///<param name="publishAction">
    /// The action to publish when the event is raised.  The action must take
    /// a TEvent as a parameter.
    ///</param>
    ///<param name="eventFilter">
    /// The filter that must pass before the event is raised.  The filter must take
    /// a TEvent as a parameter.
    ///</param>
    ///<returns>An EventSubscriptionToken</returns>
    public EventSubscriptionToken Subscribe<TEvent>(Action<TEvent> publishAction, Func<TEvent, bool> eventFilter) where TEvent : class, IEvent
    {
      if (publishAction == null)
      {
        throw new ArgumentNullException("publishAction");
      }
      if (eventFilter == null)
      {
        throw new ArgumentNullException("eventFilter");
      }

      // The subscription is identified only by this object. Unsubscribe compares by reference, so
      // only this instance can remove it.
      var subscription = new EventSubscriptionToken();

      lock (m_SubscriptionsLock)
      {
        m_Subscriptions.Add(new EventSubscription<TEvent>(publishAction, eventFilter, subscription));
      }

      return subscription;
    }

    ///<summary>
    /// Removes the subscriber matching the EventSubscriptionToken.
    ///</summary>
    ///<param name="token">The EventSubscriptionToken returned by Subscribe</param>
    public void Unsubscribe(EventSubscriptionToken token)
    {
      if (token == null)
      {
        throw new ArgumentNullException("token");
      }

      lock (m_SubscriptionsLock)
      {
        // An unknown or already removed token matches nothing and is ignored.
        IEventSubscription subscription = m_Subscriptions.Where(x => (object)x.Token == (object)token).FirstOrDefault();
        if (subscription != null)
        {
          m_Subscriptions.Remove(subscription);
        }
      }
    }

    ///<summary>
    /// Publishes the event.
    ///</summary>
    public void Publish(IEvent ev)
    {
      if (ev == null)
      {
        throw new ArgumentNullException("ev");
      }
      List<IEventSubscription> subscriptionsCopy;
      lock (m_SubscriptionsLock)
      {
        // Filters run while the lock is held, but handlers run on a snapshot outside it. A handler
        // can subscribe or unsubscribe without deadlock, and the change applies from the next
        // Publish.
        subscriptionsCopy = (from x in m_Subscriptions where x.ShouldPublish(ev) select x).ToList();
      }
      // Each handler's exception is discarded, so one failing subscriber never stops the rest and
      // the caller never sees it.
      subscriptionsCopy.ForEach(x => { try { x.Publish(ev); } catch { } });
    }
  }
}
