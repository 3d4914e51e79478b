/*
 * Subscribes handlers to events found by name through reflection, so that the event's source holds
 * only a forwarding delegate. The handler's object and the source are reached through weak
 * references. AddHandler builds a typed Subscription, attaches its Forwarder to the event and
 * records it in a shared static list under a lock. RemoveHandler takes a subscription out of that
 * list, and so does the forwarder itself once the handler's object has been collected. Either path
 * then detaches the forwarder from the source. Static handlers have no object, so collection never
 * drops them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OBVATO.Core
{
    /// <summary>
    /// Subscribes a handler to an event by name without the event's source keeping the handler's
    /// object alive: the source holds a forwarder that reaches the handler's object through a weak
    /// reference, and that unsubscribes itself once the object has been collected.
    /// </summary>
    public static class JCWeakEventManager
    {
        private static readonly object s_Lock = new object();
        /// <summary>
        /// Holds every recorded subscription strongly, alongside the source's event, and is read
        /// and written only under s_Lock.
        /// </summary>
        private static readonly List<Subscription> s_Subscriptions = new List<Subscription>();

        public static void AddHandler<TEventArgs>(object source, string eventName, EventHandler<TEventArgs> handler) where TEventArgs : EventArgs
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            EventInfo eventInfo = GetEvent(source, eventName);
            var subscription = new Subscription<TEventArgs>(source, eventInfo, handler);
            // The forwarder is attached before the subscription is listed, so a failing add leaves
            // nothing in the list.
            eventInfo.AddEventHandler(source, subscription.Forwarder);
            lock (s_Lock)
            {
                s_Subscriptions.Add(subscription);
            }
        }

        public static void RemoveHandler<TEventArgs>(object source, string eventName, EventHandler<TEventArgs> handler) where TEventArgs : EventArgs
        {
            if (source == null || handler == null) return;

            List<Subscription> removed;
            lock (s_Lock)
            {
                // A match needs the same source object, event name, handler target and method. A
                // static handler matches through its null target, and a subscription whose source
                // was collected can no longer match.
                removed = s_Subscriptions.FindAll(x => x.Matches(source, eventName, handler.Target, handler.Method));
                // Only the first matching subscription goes, as with a plain event's -=.
                if (removed.Count > 1) removed.RemoveRange(1, removed.Count - 1);
                foreach (Subscription subscription in removed)
                    s_Subscriptions.Remove(subscription);
            }
            // Detaching runs outside the lock, so the event's remove accessor never runs while
            // s_Lock is held.
            foreach (Subscription subscription in removed)
                subscription.Detach();
        }

        private static EventInfo GetEvent(object source, string eventName)
        {
            // The lookup runs on the runtime type, and private events declared only on a base type
            // are not returned by it.
            EventInfo eventInfo = source.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (eventInfo == null)
                throw new ArgumentException($"{source.GetType().Name} has no event {eventName}.", nameof(eventName));
            return eventInfo;
        }

        private static void Forget(Subscription subscription)
        {
            lock (s_Lock)
            {
                s_Subscriptions.Remove(subscription);
            }
            // Detach does nothing once the source has been collected.
            subscription.Detach();
        }

        private abstract class Subscription
        {
            private readonly WeakReference m_Source;
            private readonly EventInfo m_Event;
            protected readonly WeakReference m_Target;
            protected readonly MethodInfo m_Method;
            protected readonly bool m_IsStatic;

            protected Subscription(object source, EventInfo eventInfo, Delegate handler)
            {
                m_Source = new WeakReference(source);
                m_Event = eventInfo;
                // A null Target marks a static method, which lets OnEvent tell it apart from an
                // object that has since been collected.
                m_IsStatic = handler.Target == null;
                m_Target = new WeakReference(handler.Target);
                m_Method = handler.Method;
            }

            public Delegate Forwarder { get; protected set; }

            public bool Matches(object source, string eventName, object target, MethodInfo method)
            {
                return ReferenceEquals(m_Source.Target, source) && m_Event.Name == eventName
                    && ReferenceEquals(m_Target.Target, target) && m_Method == method;
            }

            public void Detach()
            {
                object source = m_Source.Target;
                if (source != null)
                    m_Event.RemoveEventHandler(source, Forwarder);
            }
        }

        private class Subscription<TEventArgs> : Subscription where TEventArgs : EventArgs
        {
            public Subscription(object source, EventInfo eventInfo, EventHandler<TEventArgs> handler)
                : base(source, eventInfo, handler)
            {
                MethodInfo onEvent = typeof(Subscription<TEventArgs>).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.Public);
                // CreateDelegate binds OnEvent to the event's own delegate type, which must accept
                // (object, TEventArgs). Otherwise it throws, and AddHandler stops before attaching
                // anything.
                Forwarder = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, onEvent);
            }

            public void OnEvent(object sender, TEventArgs e)
            {
                object target = m_Target.Target;
                if (!m_IsStatic && target == null)
                {
                    // The handler's object is gone: the forwarder leaves the source.
                    Forget(this);
                    return;
                }
                // An exception thrown by the handler reaches the raiser wrapped in a
                // TargetInvocationException, as MethodInfo.Invoke does.
                m_Method.Invoke(target, new object[] { sender, e });
            }
        }
    }
}
