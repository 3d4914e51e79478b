using System;

namespace OBVATO.Core
{
    /// <summary>
    /// Identifies one subscription of the EventBus; it is handed back to Unsubscribe.
    /// </summary>
    public class EventSubscriptionToken
    {
        private readonly Guid m_Id = Guid.NewGuid();

        public Guid Id
        {
            get { return m_Id; }
        }
    }
}
