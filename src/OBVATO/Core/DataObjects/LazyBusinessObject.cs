using System;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Lazy loading (Just-In-Time) container for a business object
    /// </summary>
    public class LazyBusinessObject<T> : ILazyObject where T : BusinessObject
    {
        private Logger m_logger;
        private int? m_id;
        private T m_object;
        private BusinessObject m_parent;
        private bool m_assignParentTracker;
        private IBusinessObjectCreator<T> m_creator;
        private Enum m_attribute;
        private Context m_context;

        
        /// <summary>
        /// Constructor
        /// </summary> 
        public LazyBusinessObject(IBusinessObjectCreator<T> creator, BusinessObject parent, Enum attribute, bool assignParentTracker = false, Context context = null)
        {
            m_creator = creator;
            m_parent = parent;
            // Without a parent, attribute and tracker linking stay unset, so the id can only come
            // from an explicit value.
            if(parent != null)
            {
                m_context = parent.Context;
                m_attribute = attribute;
                m_assignParentTracker = assignParentTracker;
            }

            if(context != null)
            {
                m_context = context;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary> 
        public LazyBusinessObject(IBusinessObjectCreator<T> creator, int id) : this(creator, null, null, false, null)
        {
            m_id = id;
        }

        /// <summary>
        /// Save the object, if present.
        /// </summary>
        public Status Save()
        {
            Status status = Status.Success;
            using(LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                // Only a loaded, dirty object is saved; the parent sync runs first so reference
                // keys are current.
                if(m_object != null && m_object.IsDirty)
                {
                    if(m_parent != null)
                    {
                        m_object.SyncWithRelatedObject(m_parent, m_attribute);
                    }
                    status = m_object.DoSave();
                }
            }
            return status;
        }
        
        /// <summary>
        /// Delete the object
        /// </summary>
        public Status Delete()
        {
            Status status = Status.Success;
            using(LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                // Unlike the collection, an object that was never loaded is not deleted.
                if(m_object != null)
                {
                    status = m_object.DoDelete();
                }
            }
            return status;
        }
        
        /// <summary>
        /// Returns if the underlying object is valid
        /// </summary>
        public bool IsValid()
        {
            if(m_object == null)
                return false;
                
            return m_object.IsValid();
        }
        
        /// <summary>
        /// Returns if the object is null
        /// </summary>
        public bool IsNull()
        {
            return m_object == null;
        }
        
        /// <summary>
        /// Returns whether the object is null and whether the id of the parent is 0
        /// </summary>
        public bool IsNullAndNoId()
        {
            // True when nothing is loaded and no id can be found, meaning there is nothing to
            // load.
            return IsNull() && Id == 0;
        }

        /// <summary>
        /// Just a shortcut in place of having to call .Value all the time
        /// </summary>
        public bool Equals(T value)
        {
            // Compares references, not contents.
            return m_object == value;
        }

        /// <summary>
        /// Clears the explicit id and the loaded object.
        /// </summary>
        public void Reset()
        {
            m_id = null;
            m_object = null;
        }

        /// <summary>
        /// The underlying business object being managed
        /// </summary>
        public T Value
        {
            get
            {
                // Loading goes through the setter so the new object is linked to the parent
                // tracker; ids of 0 or below never load.
                if(m_object == null && Id > 0)
                {
                    // Set up the object
                    Value = m_creator.Create(Id, m_context);
                }
            
                return m_object;
            }
            set
            {
                // Assigning the same object again keeps the tracker links unchanged.
                if(m_object != value)
                {
                    // Detach the previous object from the parent's tracker
                    // before the new object is assigned.
                    if(m_object != null)
                    {
                        // Unlinks the replaced object so its changes no longer mark the parent
                        // dirty.
                        m_object.Tracker.ParentTracker = null;
                    }

                    m_object = value;

                    // If an object is present and the parent's tracker should be assigned
                    // to the object's tracker.
                    if(m_object != null && m_assignParentTracker)
                    {
                        m_object.Tracker.ParentTracker = m_parent.Tracker;
                    }
                }
            }
        }

        internal Enum Attribute
        {
            get
            {
                return m_attribute;
            }
        }

        /// <summary>
        /// The Id of the object implicitly, but it can be set explicitly in cases
        /// where the id has no attribute in the parent to store the reference id.
        /// </summary>
        private int Id
        {
            get
            {
                int id = 0;

                // An explicit id of 0 falls through to the parent's reference, as if it were
                // unset.
                if(m_id != null)
                {
                    // If the id was explicitly set, use that
                    id = m_id ?? 0;
                }

                // Reads the parent's reference when no explicit id is available; Convert.ToInt32
                // gives 0 for null and throws for values outside the int range.
                if(id == 0 && m_attribute != null)
                {
                    // Else get the Id or refId implicitly via the parent's BusinessObjectAttribute.
                    id = Convert.ToInt32(m_parent.GetRefId(m_attribute));
                    
                    // Keeps a tracked explicit id in step with the parent's reference, e.g.
                    // explicit 0 and parent reference 42 store 42.
                    if(m_id != null)
                    {
                        // If the id was set earlier, set it with the new value.
                        m_id = id;
                    }
                }
                return id;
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LazyBusinessObject");
                }
                return m_logger;
            }
        }
    }
}
