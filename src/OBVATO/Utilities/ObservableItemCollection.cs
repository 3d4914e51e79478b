/*
 * Keeps an ObservableCollection that also reports property changes made inside its items, and can
 * serialize its changes under a lock for WPF bindings. Every item in the collection gets
 * OnItemPropertyChanged attached to its PropertyChanged. That handler raises
 * CollectionItemModified with the item and the property name, then Changed. OnCollectionChanged
 * attaches and detaches the handler for added and removed items. ClearItems and AddRange do that
 * work themselves, because their events carry no item lists. EnableUIThreadSafety creates a lock
 * that every mutator then takes, and hands the lock to BindingOperations when WPF first registers
 * this collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Resources;
using System.Windows.Data;

namespace OBVATO.Utilities
{
    /// <summary>
    /// This ObservableCollection<T> notifies the collection owner when a item in the collection
    /// has been modified
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableItemCollection<T> : ObservableCollection<T>, INotifyCollectionItemModified where T : INotifyPropertyChanged
    {
        /// <summary>
        /// While true, OnCollectionChanged raises nothing and does not attach or detach item
        /// handlers.
        /// </summary>
        private bool _suppressNotification = false;
        /// <summary>
        /// The collection starts empty, so there are no items to attach to.
        /// </summary>
        public ObservableItemCollection()
        {
        }

        /// <summary>
        /// The base constructor copies the items without raising CollectionChanged, so their
        /// handlers have to be attached here.
        /// </summary>
        public ObservableItemCollection(IEnumerable<T> collection) : base(collection)
        {
            AttachItemNotifications();
        }

        public ObservableItemCollection(List<T> collection) : base(collection)
        {
            AttachItemNotifications();
        }

        /// <summary>
        /// Called only from the constructors. Every later addition is attached through
        /// OnCollectionChanged or AddRange.
        /// </summary>
        private void AttachItemNotifications()
        {
            foreach (var n in this)
            {
                n.PropertyChanged += OnItemPropertyChanged;
            }
        }

        /// <summary>
        /// Removes the handler from every current item. ClearItems calls it before clearing.
        /// </summary>
        public void DetachItemNotification()
        {
            foreach (var n in this)
            {
                n.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        /// <summary>
        /// Thread safety takes effect in two steps. From now on every mutator locks, and
        /// synchronization with the binding system waits until WPF raises CollectionRegistering for
        /// this instance.
        /// </summary>
        public void EnableUIThreadSafety()
        {
            // Calling this twice replaces the lock object and adds the handler a second time.
            m_ObservableCollectionLock = new ();
            ThreadSafeObservableCollectionWeakEventManager.AddHandler(BindingOperations_CollectionRegistering);
        }

        /// <summary>
        /// Clears the lock so the mutators stop locking, and drops the pending registration
        /// handler. Calling it when thread safety is off does nothing.
        /// </summary>
        public void DisableUIThreadSafety()
        {
            if(m_ObservableCollectionLock != null)
            {
                m_ObservableCollectionLock = null;
                ThreadSafeObservableCollectionWeakEventManager.RemoveHandler(BindingOperations_CollectionRegistering);
            }
        }

        /// <summary>
        /// Raised with the item that changed and the name of its property.
        /// </summary>
        public event CollectionItemModifiedEventHandler? CollectionItemModified;
        private void NotifyCollectionItemModified(object item, string propertyName)
        {
            if (CollectionItemModified != null)
                CollectionItemModified(this, new CollectionItemModifiedEventArgs(item, propertyName));
        }

        /// <summary>
        /// Raised with null event args after any unsuppressed collection change and after any item
        /// property change.
        /// </summary>
        public event EventHandler Changed;
        private void NotifyChanged()
        {
            if (Changed != null)
                Changed(this, null);
        }

        /// <summary>
        /// Runs the base notification first, then updates item subscriptions. A Replace from
        /// SetItem lists both the new and old items, so the new item is attached and the old one
        /// detached.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotification)
            {
                base.OnCollectionChanged(e);
                if (e.NewItems != null)
                {
                    foreach (T item in e.NewItems)
                        item.PropertyChanged += OnItemPropertyChanged;
                }

                if (e.OldItems != null)
                {
                    foreach (T item in e.OldItems)
                        item.PropertyChanged -= OnItemPropertyChanged;
                }

                NotifyChanged();
            }
        }

        /// <summary>
        /// When null, the mutators below run without locking. The base methods raise
        /// CollectionChanged from inside these calls, so handlers run while this lock is held.
        /// </summary>
        protected object? m_ObservableCollectionLock = null;

        protected override void InsertItem(int index, T item)
        {
            if(m_ObservableCollectionLock == null)
                base.InsertItem(index, item);
            else
            {
                lock(m_ObservableCollectionLock)
                    base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// A Reset event from Clear carries no OldItems, so OnCollectionChanged could not detach
        /// the handlers. They are removed here, before the items are gone.
        /// </summary>
        protected override void ClearItems()
        {
            if (m_ObservableCollectionLock == null)
            {
                DetachItemNotification();
                base.ClearItems();
            }
            else
            {
                lock (m_ObservableCollectionLock)
                {
                    DetachItemNotification();
                    base.ClearItems();
                }
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            if (m_ObservableCollectionLock == null)
                base.MoveItem(oldIndex, newIndex);
            else
            {
                lock (m_ObservableCollectionLock)
                    base.MoveItem(oldIndex, newIndex);
            }
        }

        protected override void RemoveItem(int index)
        {
            if (m_ObservableCollectionLock == null)
                base.RemoveItem(index);
            else
            {
                lock (m_ObservableCollectionLock)
                    base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, T item)
        {
            if (m_ObservableCollectionLock == null)
                base.SetItem(index, item);
            else
            {
                lock (m_ObservableCollectionLock)
                    base.SetItem(index, item);
            }
        }

        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyCollectionItemModified(sender, e.PropertyName);
            NotifyChanged();
        }

        /// <summary>
        /// Only the registration of this exact instance counts. After synchronization is enabled
        /// the handler unsubscribes, so this runs once per EnableUIThreadSafety.
        /// </summary>
        private void BindingOperations_CollectionRegistering(object? sender, CollectionRegisteringEventArgs e)
        {
            if (object.ReferenceEquals(e.Collection, this))
            {
                BindingOperations.EnableCollectionSynchronization(this, m_ObservableCollectionLock);
                ThreadSafeObservableCollectionWeakEventManager.RemoveHandler(BindingOperations_CollectionRegistering);
            }
        }

        /// <summary>
        /// Adds many items with a single Reset notification instead of one Add event per item.
        /// </summary>
        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // Each base.Add call still reaches OnCollectionChanged, which returns at once while
            // this flag is set.
            _suppressNotification = true;

            foreach (T item in list)
            {
                base.Add(item);
                // OnCollectionChanged is suppressed here, so the handler has to be attached by
                // hand.
                item.PropertyChanged += OnItemPropertyChanged;
            }

            // The flag is cleared before the Reset so that Reset is delivered. A Reset has no
            // NewItems, so nothing is attached twice. If an item is null or the enumeration
            // throws, the flag stays set.
            _suppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        }
    }
}
