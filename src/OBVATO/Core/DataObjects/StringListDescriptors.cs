/*
 * Holds the string list descriptors of one context as an observable collection and loads or saves
 * them through DAStringListDescriptors on that context's storage. A ChangeTracker watches the
 * collection itself, both its property notifications and its collection changes, so Save writes
 * only when something changed since the last load or successful save. Load stops the tracker while
 * it clears and refills the collection, so loading never counts as an edit. In a read-only context
 * the tracker is disabled, HasChanged stays false and Save writes nothing.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class StringListDescriptors : ObservableItemCollection<StringListDescriptor>
    {
        #region Members
        private Logger m_logger;
        private ChangeTracker m_changeTracker;

        private Context m_context;
        #endregion

        #region Construction
        public StringListDescriptors(Context context = null)
        {
            // A null context falls back to the current context.
            m_context = context == null ? Contexts.Instance.CurrentContext : context;
            m_changeTracker = new ChangeTracker(this);
            // Disabling happens before Start, which then returns early, so a read-only collection
            // is never tracked.
            if (m_context.IsReadOnly)
            {
                m_changeTracker.Disable();
            }
            // Registers the collection's own collection-changed events, in addition to the
            // property changes the tracker subscribes to in Start.
            m_changeTracker.RegisterCollectionMember(this);
            m_changeTracker.Start();
        }
        #endregion

        #region Properties

        internal ChangeTracker Tracker { get { return m_changeTracker; } }

        #endregion

        #region CRUD
        public Status Load(LocalizableStringList.LoadOption loadOption = LocalizableStringList.LoadOption.Both, bool forModifiedOnOnly = false)
        {
            Status result = Status.UnknownError;
            using (LoggerHelper.CreateMethodLogger(Log, "Load"))
            {

                // Tracking is stopped around the clear and refill and restarted afterwards; with
                // no storage the status stays UnknownError.
                m_changeTracker.Stop();
                if (Count > 0)
                    Clear();

                DAStringListDescriptors daStringListDescriptors = GetDAStringListDescriptors();

                if (daStringListDescriptors != null)
                    result = daStringListDescriptors.Load(this, loadOption, forModifiedOnOnly);

                m_changeTracker.Start();
            }

            return result;
        }

        public Status Save()
        {
            Status result = Status.UnknownError;
            using (LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                // When nothing changed, the method returns UnknownError without writing.
                if (m_changeTracker.HasChanged())
                {
                    // Before the descriptors are written, the cached string list of type
                    // "string_list_name" for this context is saved.
                    Singleton<LocalizableStringManager>.Instance.GetStringList("string_list_name",m_context).Save();

                    DAStringListDescriptors daStringListDescriptors = GetDAStringListDescriptors();
                    if (daStringListDescriptors != null)
                    {
                        result = daStringListDescriptors.Save(this, false);
                    }

                    // Only a NoError result clears the tracker, so after a failed save the changes
                    // still count and a later Save retries them.
                    if (result == Status.NoError)
                    {
                        m_changeTracker.Clear();
                    }
                }

            }

            return result;
        }
        #endregion

        #region Private
        private DAStringListDescriptors GetDAStringListDescriptors()
        {
            // Without storage, an error is logged and null is returned, which leaves Load and Save
            // at UnknownError.
            if (m_context.Storage == null)
            {
                Log.Error("storage not defined!");
                return null;
            }

            DAStringListDescriptors daStringListDescriptors = new DAStringListDescriptors(m_context.Storage);

            return daStringListDescriptors;
        }


        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.StringListDescriptors");

                return m_logger;
            }
        }
        #endregion
    }
}
