/*
 * Holds a business-object collection that is created on the first read of Value by an
 * IBOCollectionCreator. The creator receives the parent, item attribute, tracker flag, context and
 * parameter captured by the constructor. Save only acts on a collection that is already loaded and
 * dirty. Delete goes through Value, so it can create the collection just to delete it. Reset drops
 * the cached collection only when parent tracking is enabled, and the next read of Value then
 * rebuilds it.
 */
using System;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class LazyBusinessObjectCollection<T> : ILazy where T : IBusinessObjectCollection
    {
        private Logger m_logger;
        /// <summary>
        /// This field stays at its default until Value is read or assigned. IsNull, IsValid and
        /// Save read the field directly, so they never cause the collection to be created.
        /// </summary>
        private T m_objectCollection;
        private IBOCollectionCreator<T> m_creator;
        private BusinessObject m_parent;
        private bool m_assignParentTracker;
        private Context m_context;
        private Enum m_itemAttribute;
        private object m_parameter;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public LazyBusinessObjectCollection(IBOCollectionCreator<T> creator, BusinessObject parent, bool assignParentTracker, Enum itemAttribute, Context context = null, object parameter = null)
        {
            m_creator = creator;
            m_parent = parent;
            m_itemAttribute = itemAttribute;
            m_parameter = parameter;

            // With no parent, assignParentTracker stays false, so the Value setter never reads the
            // Tracker of a null parent.
            if(parent != null)
            {
                m_assignParentTracker = assignParentTracker;
                // Use the Context of the parent.
                m_context = parent.Context;
            }

            // An explicit context replaces the parent's context. If both are null, the creator
            // receives a null context.
            if(context != null)
            {
                m_context = context;
            }
        }

        /// <summary>
        /// The BusinessObjectCollection being managed
        /// </summary>
        public T Value
        {
            get
            {
                // If the creator returns null, Create runs again on each later read.
                if(m_objectCollection == null)
                {
                    m_objectCollection = m_creator.Create(m_parent, m_itemAttribute, m_assignParentTracker, m_context, m_parameter);
                }

                return m_objectCollection;
            }
            set
            {
                // Assigning null clears the cache, so the next read calls the creator again. A
                // non-null value is attached to the parent's tracker only when tracking is
                // enabled.
                m_objectCollection = value;
                if(m_assignParentTracker && m_objectCollection != null)
                {
                    m_objectCollection.Tracker.ParentTracker = m_parent.Tracker;
                }
            }
        }

        /// <summary>
        /// Save the object, if present.
        /// </summary>
        public Status Save()
        {
            Status status = Status.Success;
            using(LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                // An unloaded or clean collection is skipped and Success is returned, so saving
                // never forces a load. Otherwise the sync runs before Save.
                if(m_objectCollection != null && m_objectCollection.IsDirty)
                {
                    // Sync the relationships between the parent and the child collection.
                    m_objectCollection.SyncWithRelatedObject(m_parent, m_itemAttribute);
                    status = m_objectCollection.Save();
                }
            }
            return status;
        }

        /// <summary>
        /// Delete the collection
        /// </summary>
        public Status Delete()
        {
            Status status = Status.Success;
            using(LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                // Reading Value here creates the collection through the creator if it has not been
                // loaded yet.
                if(Value != null)
                {
                    status = Value.Delete();
                }
            }
            return status;
        }

        /// <summary>
        /// Returns if the collection is null
        /// </summary>
        public bool IsNull()
        {
            return m_objectCollection == null;
        }
        
        /// <summary>
        /// Returns if the collection is valid
        /// </summary>
        public bool IsValid()
        {
            if(m_objectCollection == null)
                return false;
                
            return m_objectCollection.IsValid();
        }

        // Reset
        public void Reset()
        {
            // When parent tracking is disabled, Reset does nothing and a loaded collection stays
            // cached.
            if (m_assignParentTracker)
            {
                m_objectCollection = default(T);
            }
        }

        /// <summary>
        /// Get the Logger to use for this class.
        /// </summary>
        private Logger Log
        {
            get
            {
                // Avoid recursion by instantiating the logger inline.
                if(m_logger == null)
                {
                    // The logger is created once per instance and then reused.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LazyBusinessObjectCollection");
                }
                return m_logger;
            }
        }
    }
}
