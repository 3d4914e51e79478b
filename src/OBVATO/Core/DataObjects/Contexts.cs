/*
 * Keeps an application-wide list of Context objects and one current Context through the Singleton
 * base class. Add and Remove maintain the list: a null argument is logged as an error and ignored,
 * a duplicate add is skipped and removing an absent entry does nothing. CurrentContext is separate
 * from the list, so setting it neither registers the context nor needs it to be registered.
 * CloneCurrentContext reads CurrentContext, so a context must be set before it is called.
 */
using OBVATO.Utilities.Logging;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Contexts is a singleton for accessing and managing Context objects in the application.
    /// </summary>
    public class Contexts : OBVATO.Utilities.Singleton<Contexts>
    {
        private Logger m_logger;
        private List<Context> m_contexts;
        private Context m_currentContext;
        private object m_lock;
        private int m_contextThreadId;

        /// <summary>
        /// The constructor is private, so the only instance is the one exposed by the Singleton
        /// base class.
        /// </summary>
        private Contexts()
        {
            m_contexts = new List<Context>();
            m_lock = new object();
        }

        /// <summary>
        /// Get the Logger to use for this class.
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created on first use and reused for later calls.
                if(m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Contexts");
                }

                return m_logger;
            }
        }

        public void Add(Context context)
        {
            using(MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Add"))
            {
                if(context == null)
                {
                    ml.Error("context is undefined!");
                    return;
                }

                // The Contains check keeps each context in the list at most once.
                if(!m_contexts.Contains(context))
                {
                    m_contexts.Add(context);
                }
            }
        }

        public void Remove(Context context)
        {
            using(MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Remove"))
            {
                if(context == null)
                {
                    ml.Error("context is undefined!");
                    return;
                }

                if(m_contexts.Contains(context))
                {
                    m_contexts.Remove(context);
                }
            }
        }

        /// <summary>
        /// Returns a Context object, which has a copy of all the ContextObjects of the CurrentContext.
        /// </summary>
        public Context CloneCurrentContext()
        {
            // Throws NullReferenceException if CurrentContext has not been set.
            return CurrentContext.Clone();
        }

        public Context CurrentContext
        {
            get 
            {
                return m_currentContext;
            }
            set
            {
                m_currentContext = value;
                // Records the managed thread id of the thread that last set the current context.
                m_contextThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            }
        }
    }
}
