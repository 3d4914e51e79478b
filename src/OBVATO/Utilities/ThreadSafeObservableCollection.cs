/*
 * Keeps an ObservableCollection whose mutations always run under a lock. The constructor
 * subscribes through the weak event manager. When WPF first registers this instance with the
 * binding system, the handler passes the same lock to
 * BindingOperations.EnableCollectionSynchronization and then unsubscribes. Bindings and the
 * overridden mutators then share one lock.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace OBVATO.Utilities
{
    public class ThreadSafeObservableCollection<T>: ObservableCollection<T>
    {
        /// <summary>
        /// Held during each insert, clear, move, remove and replace, including the
        /// CollectionChanged the base raises inside them.
        /// </summary>
        protected object m_ObservableCollectionLock = new();

        public ThreadSafeObservableCollection()
        {
            ThreadSafeObservableCollectionWeakEventManager.AddHandler(BindingOperations_CollectionRegistering);
        }

        /// <summary>
        /// Ignores registrations of other collections, and unsubscribes once its own registration
        /// has been handled.
        /// </summary>
        private void BindingOperations_CollectionRegistering(object sender, CollectionRegisteringEventArgs e)
        {
            if (object.ReferenceEquals(e.Collection, this))
            {
                BindingOperations.EnableCollectionSynchronization(this, m_ObservableCollectionLock);
                ThreadSafeObservableCollectionWeakEventManager.RemoveHandler(BindingOperations_CollectionRegistering);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            lock(m_ObservableCollectionLock)
                base.InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            lock (m_ObservableCollectionLock)
                base.ClearItems();
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (m_ObservableCollectionLock)
                base.MoveItem(oldIndex, newIndex);
        }

        protected override void RemoveItem(int index)
        {
            lock (m_ObservableCollectionLock)
                base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            lock (m_ObservableCollectionLock)
                base.SetItem(index, item);
        }
    }
}
