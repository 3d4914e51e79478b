using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Base of the classes that subscribe to EventBus events: Token holds their subscription.
    /// </summary>
    public abstract class EventSubscriber
    {
        public EventSubscriptionToken Token { get; protected set; }

        /// <summary>
        /// Ends the subscription, if any.
        /// </summary>
        public virtual void Unsubscribe()
        {
            if (Token != null)
            {
                Singleton<EventBus>.Instance.Unsubscribe(Token);
                Token = null;
            }
        }
    }
}
