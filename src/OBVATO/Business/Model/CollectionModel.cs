using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
namespace OBVATO.Business.Model
{
    /// <summary>
    /// A base abstract class which contains collection logic a
    /// find tracking on items added or removed.
    /// </summary>
    /// <typeparam name="T">Model object type.</typeparam>
    /// <typeparam name="SourceT">Source business object type.</typeparam>
    public abstract class CollectionModel<T, SourceT> : ObservableItemCollection<T>
		where T : class, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps a source object to its model. Returning null skips that item during initialization.
        /// </summary>
        protected abstract T CreateItem(SourceT sourceItem);
        protected abstract SourceT GetSourceItem(T item);

        protected System.Collections.ObjectModel.ObservableCollection<SourceT> m_SourceCollection;
		/// <summary>
		/// While false, changes to this collection are not copied to the source. It stays false
		/// during the initial fill so items are not added twice.
		/// </summary>
		protected bool m_Synchronizing;

        /// <summary>
        /// Builds a new instance of the CollectionModel object using
        /// a ObservableCollection of business objects.
        /// </summary>
        public CollectionModel(
			System.Collections.ObjectModel.ObservableCollection<SourceT> sourceCollection)
		{
			m_SourceCollection = sourceCollection;
		}

        /// <summary>
        /// Runs the action on each item, in order (as List.ForEach).
        /// </summary>
        public void ForEach(Action<T> action)
        {
            foreach (T item in this.ToArray())
                action(item);
        }

        /// <summary>
        /// Fills the collection from the source ObservableCollection
        /// of business objects and turns on tracking.
        /// </summary>
        public virtual void InitializeCollection()
		{
			DoInitializeCollection();
			// Tracking is switched on only after the fill. Calling this twice would add every item
			// again and then mirror nothing back.
			m_Synchronizing = true;
		}

        /// <summary>
        /// Fills the collection from the source ObservableCollection
        /// of business objects without tracking.
        /// </summary>
        protected virtual void DoInitializeCollection()
        {
            foreach (SourceT sourceItem in m_SourceCollection)
            {
                T item = CreateItem(sourceItem);

                if (item != null)
                {
                    this.Add(item);
                }
            }
        }

        /// <summary>
        /// Additions are mirrored by appending to the source, so source order can differ from the
        /// index used here.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            if (m_Synchronizing)
                m_SourceCollection.Add(GetSourceItem(item));
        }

        /// <summary>
        /// Clearing mirrors a full clear of the source collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            if (m_Synchronizing)
                m_SourceCollection.Clear();
        }

        /// <summary>
        /// Both items are captured before the move, because afterwards the indexes point at other
        /// items.
        /// </summary>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
			// Before synchronizing indexes, we need to get the 
			// referenced items

			T oldItem = this[oldIndex];
			T newItem = this[newIndex];

            base.MoveItem(oldIndex, newIndex);

            if (m_Synchronizing)
            {
                // Once the move is done in this collection, we retrieve
                // the new positions of the item in both collections.
                oldIndex = this.m_SourceCollection.IndexOf(GetSourceItem(oldItem));
                // Positions are looked up by the source objects, since indexes in the two
                // collections need not match.
                newIndex = this.m_SourceCollection.IndexOf(GetSourceItem(newItem));
                this.m_SourceCollection.Move(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// The source item is removed before the base call, while this[index] still refers to the
        /// item.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            if (m_Synchronizing)
                m_SourceCollection.Remove(GetSourceItem(item));

            base.RemoveItem(index);
        }

        /// <summary>
        /// The replaced item is captured first so that its slot in the source can be found by
        /// identity.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            T curItem = this[index];
            
            base.SetItem(index, item);

            if (m_Synchronizing)
            {
                index = m_SourceCollection.IndexOf(GetSourceItem(curItem));
                m_SourceCollection[index] = GetSourceItem(item);
            }
        }
    }
}
