/*
 * Base class for event subscribers that are tied to one storage key and a named configuration
 * folder. Derived classes implement Subscribe, and callers go through TrySubscribe, which lets
 * only one thread subscribe at a time and only while the inherited Token is null. CanHandle
 * accepts an event only when its business object's storage key equals the one given at
 * construction.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;
using System.Threading;

namespace OBVATO.Core.CustomModule
{
    public abstract class CustomEventSubscriber : EventSubscriber
    {
        private string m_storageKey;
        private string m_name;
        /// <summary>
        /// Holds 1 while a TrySubscribe call is in progress and 0 otherwise. It is changed only
        /// through Interlocked.
        /// </summary>
        private int m_IsSubscribing = 0;

        protected abstract void Subscribe(Context context);

        public CustomEventSubscriber(string storageKey, string name)
        {
            m_storageKey = storageKey;
            m_name = name;
        }

        public virtual void TrySubscribe(Context context)
        {
            // Exchange returns the previous value, so only the caller that flips 0 to 1 goes on.
            // Concurrent callers return at once without waiting.
            if (Interlocked.Exchange(ref m_IsSubscribing, 1) == 0)
            {
                // Any exception from Subscribe is caught and dropped, so the flag below is reset
                // either way and a later call can try again.
                try
                {
                    if (this.Token == null)
                        Subscribe(context);
                }
                catch
                {
                }
                Interlocked.Exchange(ref m_IsSubscribing, 0);
            }
        }

        protected virtual bool CanHandle(BusinessObjectEvent ev)
        {
            // string.Equals on two strings is an ordinal, case-sensitive comparison.
            return m_storageKey.Equals(ev.BusinessObject.Context.GetStorageKey());
        }

        protected string GetConfigFolder(Context context, string subPath = "")
        {
            return JCPathHelper.GetEventConfigFolder(context, m_name, subPath);
        }
    }
}
