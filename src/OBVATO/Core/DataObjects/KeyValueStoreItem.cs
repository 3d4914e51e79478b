/*
 * Wraps one key-value row as a read-only view: the attribute collection is fixed in the
 * constructor, and each property reads its column again on every access. The creation fields come
 * from the shared tracking attributes rather than the key-value ones, and CreatedOn is read as a
 * nullable DateTime.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One entry of the key-value store as read back by KeyValueStore.Find.
    /// </summary>
    public class KeyValueStoreItem
    {
        public KeyValueStoreItem(JCAttributeCollection attributes)
        {
            Attributes = attributes;
        }

        public JCAttributeCollection Attributes { get; private set; }

        public string Key => Attributes[KeyValueAttributes.Key].CastTo<string>();

        public string Value => Attributes[KeyValueAttributes.Value].CastTo<string>();

        public DateTime? CreatedOn => Attributes[TrackingAttributes.CreatedOn].CastTo<DateTime?>();

        public string CreatedBy => Attributes[TrackingAttributes.CreatedBy].CastTo<string>();
    }
}
