using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// For storing an object in per thread context.
    /// </summary>
    internal class ContextObject
    {
        /// <summary>
        /// One lock guards the dictionary for every thread, since Dictionary is not safe for
        /// concurrent reads and writes.
        /// </summary>
        private object m_contextObjectsLock;
        /// <summary>
        /// Key under which the single shared value is stored when the context is not per thread.
        /// </summary>
        private const int c_globalThreadId = -1;
        private Dictionary<int, object> m_contextObjects;
        private bool m_perThreadContext;

        public ContextObject(bool perThreadContext)
        {
            m_contextObjectsLock = new object();
            m_contextObjects = new Dictionary<int, object>();
            m_perThreadContext = perThreadContext;
        }

        /// <summary>
        /// Gets the context object for the current thread.
        /// </summary>
        public object Get()
        {
            object contextObject = null;

            // A thread with no stored value gets null.
            lock(m_contextObjectsLock)
            {
                m_contextObjects.TryGetValue(GetThreadId(), out contextObject);
            }

            return contextObject;
        }

        /// <summary>
        /// Sets the context object for the current thread.
        /// </summary>
        public void Set(object contextObject)
        {
            lock(m_contextObjectsLock)
            {
                // Overwrites any earlier value for the same key; entries are never removed, so
                // values stay referenced after their thread ends.
                m_contextObjects[GetThreadId()] = contextObject;
            }
        }

        private int GetThreadId()
        {
            // If the context object is to be shared across all application threads, return the global thread id.  Else return the actual current thread id.
            return m_perThreadContext ? Thread.CurrentThread.ManagedThreadId : c_globalThreadId;
        }
    }
}
