/*
 * Watches an INotifyPropertyChanged object, plus any collections registered with it through
 * CollectionTracker instances, and sets a has-changed flag and a dirty flag when a relevant change
 * arrives while tracking runs. Start subscribes to the object and starts every collection tracker,
 * and Stop undoes both. Pause and Resume suspend recording without unsubscribing. Dirtiness is
 * mirrored onto the tracked object when it is an IBusinessObject and pushed up to a running parent
 * tracker, so nested trackers mark their ancestors dirty. Clear resets the flags, and Disable
 * turns most operations into no-ops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace OBVATO.Core.DataObjects
{
    public class ChangeTracker
    {
        private ChangeTracker m_ParentTracker = null;
        /// <summary>
        /// Accessor to the tracker's parent
        /// </summary>
        public ChangeTracker ParentTracker { get { return m_ParentTracker; } set { m_ParentTracker = value; } }

        /// <summary>
        /// The attribute changes recorded since tracking started: a business object's tracker
        /// (BOChangeTracker) records them; this tracker records none.
        /// </summary>
        public virtual IReadOnlyDictionary<Enum, Change> Changes
        {
            // A new empty dictionary is built on each read, so the base tracker never reports
            // null.
            get { return new Dictionary<Enum, Change>(); }
        }

        /// <summary>
        /// If true sets dirty on parent if it exists
        /// </summary>
        private bool m_IsDirty=false;
        public bool IsDirty
        {
            get => m_IsDirty;

            // The tracked object's flag is written only when the value actually flips. A true
            // value is forwarded to the parent on every set, but only while that parent is running
            // (started and not paused). False never propagates upward, so clearing a child leaves
            // the parent dirty.
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    if (m_trackedObject is IBusinessObject)
                    {
                        (m_trackedObject as IBusinessObject).IsDirty = value;
                    }
                }
                if ((ParentTracker != null) && (value == true))
                {
                    if (ParentTracker.IsRunning())
                    {
                        ParentTracker.IsDirty = value;
                    }
                }
            }
        }

        internal bool IsDisabled
        { get { return m_isDisabled; } }

        /// <summary>
        /// Keyed by the collection's GetHashCode value rather than the collection itself, so both
        /// registration and lookup depend on that hash.
        /// </summary>
        private Dictionary<Object, CollectionTracker> m_collectionTrackers = new Dictionary<object, CollectionTracker>();
        private INotifyPropertyChanged m_trackedObject = null;

        private bool m_hasChanged = false;
        private bool m_isStarted = false;
        /// <summary>
        /// Nesting depth of Pause calls; IsRunning is false while it is above zero, so each Pause
        /// needs a matching Resume.
        /// </summary>
        private int PauseCount = 0;
        private bool m_isDisabled = false;

        public ChangeTracker(INotifyPropertyChanged trackedObject)
        {
            m_trackedObject = trackedObject;
        }

        public void Start()
        {
            if (m_isDisabled)
            {
                return;
            }
            // The started flag keeps the handler from being subscribed twice when Start is called
            // again.
            if (m_isStarted == false)
            {
                m_trackedObject.PropertyChanged += TrackedObjectPropertyChanged;
                foreach (CollectionTracker tracker in m_collectionTrackers.Values)
                {
                    tracker.Start();
                }
                m_isStarted = true;
            }
        }

        public void Stop()
        {
            if (m_isDisabled)
            {
                return;
            }
            if (m_isStarted == true)
            {
                m_trackedObject.PropertyChanged -= TrackedObjectPropertyChanged;
                foreach (CollectionTracker tracker in m_collectionTrackers.Values)
                {
                    tracker.Stop();
                }
                m_isStarted = false;
            }
        }

        public bool HasChanged()
        {
            if (m_isDisabled)
            {
                return false;
            }
            // Once true, the flag stays set until Clear. Collection trackers are polled only while
            // it is still false, and any one of them reporting a change sets it.
            if (m_hasChanged == false)
            {
                foreach (CollectionTracker tracker in m_collectionTrackers.Values)
                {
                    if (tracker.HasChanged() == true)
                    {
                        m_hasChanged = true;
                    }
                }
            }
            return m_hasChanged;
        }

        public void Pause()
        {
            if (m_isDisabled)
            {
                return;
            }
            PauseCount++;
        }

        public void Resume()
        {

            if (m_isDisabled)
            {
                return;
            }
            PauseCount--;
        }

        /// <summary>
        /// Running means started and not paused. A disabled tracker never starts, because Start
        /// returns early, so it never runs.
        /// </summary>
        public bool IsRunning()
        {
            bool result=true;

            if (m_isStarted == false)
            {
                result = false;
            }

            if (PauseCount>0)
            {
                result = false;
            }
            return result;
        }

        public void RegisterCollectionMember (INotifyCollectionChanged collection)
        {
            // A collection whose hash code is already registered is ignored. A new tracker starts
            // at once if this tracker is already started; otherwise it waits for the next Start.
            if (m_collectionTrackers.ContainsKey(collection.GetHashCode())==false)
            {
                CollectionTracker tracker = new CollectionTracker(collection, this);
                m_collectionTrackers.Add(collection.GetHashCode (), tracker);

                if (m_isStarted)
                {
                    tracker.Start();
                }
            }
        }

        public CollectionTracker GetCollectionTracker(INotifyCollectionChanged collection)
        {
            CollectionTracker collectionTracker = null;
            m_collectionTrackers.TryGetValue(collection.GetHashCode(), out collectionTracker);
            return collectionTracker;
        }


        public virtual void Clear()
        {
            if (m_isDisabled)
            {
                return;
            }
            // The fields are written directly rather than through IsDirty, so the tracked object's
            // own IsDirty flag and the parent tracker are left untouched.
            m_hasChanged = false;
            m_IsDirty = false;
            foreach (CollectionTracker tracker in m_collectionTrackers.Values)
            {
                tracker.Clear();
            }
        }

        public void ForceHasChanged()
        {
            // Unlike the other operations, this ignores the disabled state, though HasChanged
            // still returns false while disabled.
            this.m_hasChanged = true;
        }

        internal void Disable()
        {
            m_isDisabled = true;
        }

       private void TrackedObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to IsDirty, IsDeleted and Error do not count as edits. This also keeps the
            // IsDirty write made by the setter from being recorded as a change if the object
            // raises a notification for it.
            if ((IsRunning() == true) 
                && (e.PropertyName!=nameof(IBusinessObject.IsDirty))
                && (e.PropertyName != nameof(BusinessObject.IsDeleted))
                && (e.PropertyName != nameof(BusinessObject.Error)))
            {
                m_hasChanged = true;
                this.IsDirty = true;
            }
        }



    }
}
