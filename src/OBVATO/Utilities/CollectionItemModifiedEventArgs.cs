/*
 * Event data carrying an item that was modified and the name of its changed property; the item is
 * fixed at construction while PropertyName can be reassigned.
 */
using System;

namespace OBVATO.Utilities
{
    public class CollectionItemModifiedEventArgs : EventArgs
    {
        private object m_modifiedItem;

        public CollectionItemModifiedEventArgs(object modifiedItem, string propertyName)
        {
            m_modifiedItem = modifiedItem;
            PropertyName = propertyName;

        }

        public object ModifiedItem
        {
            get
            {
                return m_modifiedItem;
            }
        }

        public string PropertyName { get; set; } // It's an event arg - Setter ok here
    }
}
