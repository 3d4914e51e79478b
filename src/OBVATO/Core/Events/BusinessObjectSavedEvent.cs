/*
 * An event raised with a saved business object, its SavedState and a map of changes keyed by enum
 * attribute. The constructor copies the map's entries into a private dictionary, and Changes
 * exposes that dictionary read-only.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OBVATO.Core.Events
{
    public class BusinessObjectSavedEvent : BusinessObjectEvent
    {
        public BusinessObjectSavedEvent(BusinessObject businessObject, SavedState state, IReadOnlyDictionary<System.Enum, Change> changes)
            : base(businessObject)
        {
            if (changes == null)
                throw new ArgumentNullException("changes");
             
            State = state;
            
            // Because the entries are copied, later edits to the caller's dictionary don't alter
            // this event.
            InitializeChanges(changes);
        }

        public IReadOnlyDictionary<System.Enum, Change> Changes
        {
            get
            {
                // Returns a new read-only wrapper on each call, so callers can't add or remove
                // entries.
                return new ReadOnlyDictionary<System.Enum, Change>(m_Changes);
            }
        }

        public SavedState State
        {
            get;
            set;
        }

        private Dictionary<System.Enum, Change> m_Changes = new Dictionary<System.Enum, Change>();

        private void InitializeChanges(IReadOnlyDictionary<System.Enum, Change> changes)
        {
            foreach (KeyValuePair<System.Enum, Change> item in changes)
                m_Changes.Add(item.Key, item.Value);
        }
    }
}
