/*
 * Holds three small helpers. OverrideCurrentUICulture sets both culture properties of the current
 * thread for the lifetime of the object, and Dispose puts back the values captured in the
 * constructor. RefCountObject counts Acquire and Release calls under a lock and raises
 * NoReferenceEvent when the count drops to zero. Singleton<T> creates one instance per type T on
 * first access, using double-checked locking.
 */
using System;
using System.Globalization;
using System.Threading;

namespace OBVATO.Utilities
{
    /// <summary>
    /// This class Sets/Resets the Globalization.CultureInfo.CurrentUICulture to the passed in property#
    /// </summary>
    public class OverrideCurrentUICulture: IDisposable
    {
        private System.Globalization.CultureInfo? m_InitialUICulture = null;
        private System.Globalization.CultureInfo? m_InitialCulture = null;

        /// <summary>
        /// A null culture makes the object a no-op: nothing is captured, so Dispose restores
        /// nothing.
        /// </summary>
        public OverrideCurrentUICulture(System.Globalization.CultureInfo culture)
        {
            if (culture != null)
            {
                // Set all in construtor... for consitancy... (we want to decrement all in Dispose...)
                m_InitialUICulture = CultureInfo.CurrentUICulture;
                m_InitialCulture = CultureInfo.CurrentCulture;

                // Both cultures are set to the same value, and both are restored from the two
                // captured values.
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
        /// <summary>
        /// The finalizer runs on the finalizer thread, so a restore from here applies to that
        /// thread, not to the one that was changed.
        /// </summary>
        ~OverrideCurrentUICulture()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Restores only when the constructor captured cultures. Any exception thrown while
        /// assigning is swallowed.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            try
            {
                if (m_InitialCulture != null)
                {
                    Thread.CurrentThread.CurrentUICulture = m_InitialUICulture;
                    Thread.CurrentThread.CurrentCulture = m_InitialCulture;
                }
            }
            catch
            {

            }
        }
    }

    // NoReference Event + Reference-Counting code - use if want to remove object when no reference exists...
    public abstract class RefCountObject
    {
        #region Reference Counting

        /// <summary>
        /// Guarded by m_lock for every read and write.
        /// </summary>
        private int m_refCount = 0;
        private object m_lock = new();

        protected RefCountObject()
        {
        }

        public void Acquire()
        {
            lock (m_lock)
            {
                m_refCount++;
            }
        }

        /// <summary>
        /// The event fires only on the exact step down to zero, and it runs while m_lock is held.
        /// </summary>
        public void Release()
        {
            lock (m_lock)
            {
                m_refCount--;
                if (m_refCount == 0)
                {
                    NotifyNoReferenceEvent();
                }
            }
        }
        /// <summary>
        /// True while more Acquire calls than Release calls have been made.
        /// </summary>
        public bool HasReference
        {
            get
            {
                bool hasReference = false;

                lock (m_lock)
                {
                    hasReference = (m_refCount > 0);
                }

                return hasReference;
            }
        }

        public event EventHandler NoReferenceEvent;
        private void NotifyNoReferenceEvent()
        {
            if (NoReferenceEvent != null)
                NoReferenceEvent(this, new EventArgs());
        }
        #endregion
    }

    /// <summary>
    /// Static fields are per closed generic type, so each T gets its own instance and its own lock.
    /// </summary>
    public class Singleton<T> where T : class
    {
        /// <summary>
        /// Volatile so that the unlocked first check sees a fully published instance.
        /// </summary>
        private static volatile T? m_instance;
        private static object m_syncRoot = new();

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    lock (m_syncRoot)
                    {
                        // Checked again under the lock, so two threads that both passed the first
                        // check create only one instance. Passing true allows a non-public
                        // parameterless constructor.
                        if (m_instance == null)
                            m_instance = (T)Activator.CreateInstance(typeof(T), true);
                    }
                }

                return m_instance;
            }
        }
    }
}
