/*
 * Base for collection models whose items carry a validation manager: it gathers all items'
 * validation messages into one text and reports whether every item is valid. Repeated messages are
 * merged into one line with a count. Items inserted or replaced while m_Synchronizing is set first
 * go through SetCollectionParent, an empty hook that subclasses override to link the item to its
 * owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core.DataObjects;
using System.Collections.ObjectModel;

namespace OBVATO.Business.Model
{
    public abstract class BusinessObjectCollectionModel<T, SourceT> : CollectionModel<T, SourceT>
        where T : class, INotifyPropertyChanged, IValidationManager
    {
        #region Constructors

        public BusinessObjectCollectionModel(ObservableCollection<SourceT> sourceCollection) : base(sourceCollection)
        {
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Puts the collection name on its own line above the merged messages. Returns empty when
        /// no item has messages at errorLevel, so callers get no heading without content.
        /// </summary>
        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            string msg = GetCollectionErrorMsg(separator, errorLevel);                
            if (!string.IsNullOrEmpty(msg))
            {
                return collectionName + Environment.NewLine + msg;
            }

            return string.Empty;
        }

        /// <summary>
        /// Merges messages by exact text and counts the repeats. For example, items reporting [A],
        /// [B] and [A] give separator+"B", a newline, then separator+"A (2)".
        /// </summary>
        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string msg = string.Empty;
            List<Tuple<string, int>> tupleMessages = new List<Tuple<string, int>>();
            foreach (T intervenor in this)
            {
                foreach (string message in intervenor.ValidationManager.GetMessages(errorLevel))
                {
                    // Tuples are immutable, so the count is bumped by removing the entry and
                    // appending a new one. This moves the entry to the end, so output order
                    // follows each message's latest occurrence.
                    Tuple<string, int> item = tupleMessages.FirstOrDefault(x => x.Item1 == message);
                    if (item != null)
                    {
                        tupleMessages.Remove(item);
                        tupleMessages.Add(new Tuple<string, int>(message, item.Item2 + 1));
                    }
                    else
                    {
                        tupleMessages.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (tupleMessages.Count > 0)
            {
                // The separator precedes every line, the first included; a count is shown only
                // when above 1.
                msg = separator + string.Join(Environment.NewLine + separator, tupleMessages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
            }

            return msg;
        }

        /// <summary>
        /// Calls IsValid on every item even after one has failed, instead of stopping at the first
        /// invalid item.
        /// </summary>
        public virtual bool IsValid()
        {   
            bool valid = true;
            foreach (T intervenor in this)
            {
                if (!intervenor.IsValid())
                {
                    valid = false;
                }
            }

            return valid;
        }
        #endregion

        #region Properties

        public abstract string Name
        {
            get;
        }
        
        #endregion

        #region Overriden Methods
        /// <summary>
        /// The parent is set before the base insert, and only while m_Synchronizing is true.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (m_Synchronizing) SetCollectionParent(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            if (m_Synchronizing) SetCollectionParent(item);
            base.SetItem(index, item);
        }
        #endregion

        #region Protected methods

        protected virtual void SetCollectionParent(T item)
        {            
        }

        #endregion
    }
}
