using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The values of a business object or of a row, keyed by attribute (a value of any attribute
    /// enum such as StandardAttributes.Id or MatterAttributes.Number). The data-access layer maps
    /// each key to a column through StorageAttributesMapper.
    /// Reading a key that the collection does not hold gives null, as an unset attribute does.
    /// </summary>
    public class JCAttributeCollection : Dictionary<Enum, object>
    {
        public JCAttributeCollection()
        {
        }

        public JCAttributeCollection(IDictionary<Enum, object> attributes)
            : base(attributes)
        {
        }

        /// <summary>
        /// The value of an attribute; null when it is not in the collection.
        /// </summary>
        public new object this[Enum attribute]
        {
            get
            {
                object value;
                return TryGetValue(attribute, out value) ? value : null;
            }
            set
            {
                base[attribute] = value;
            }
        }

        /// <summary>
        /// Adds every value of an attribute enum type with a null value; values already held keep
        /// theirs.
        /// </summary>
        public void Add(Type attributesType)
        {
            foreach (Enum attribute in Enum.GetValues(attributesType))
            {
                if (!ContainsKey(attribute))
                {
                    base.Add(attribute, null);
                }
            }
        }

        /// <summary>
        /// Sets the value only when the attribute is missing or null.
        /// </summary>
        public void SetIfEmpty(Enum attribute, object value)
        {
            if (this[attribute] == null)
            {
                this[attribute] = value;
            }
        }

        /// <summary>
        /// Adds the attributes of another collection that this one does not hold yet, with their
        /// values; the attributes already held keep theirs.
        /// </summary>
        public void Merge(JCAttributeCollection attributes)
        {
            if (attributes == null)
                return;

            foreach (KeyValuePair<Enum, object> attribute in attributes)
            {
                if (!ContainsKey(attribute.Key))
                    base.Add(attribute.Key, attribute.Value);
            }
        }

        /// <summary>
        /// Takes the value of every attribute of another collection, adding the attributes this one
        /// does not hold; attributes the other does not hold keep their values.
        /// </summary>
        public void Overwrite(JCAttributeCollection attributes)
        {
            if (attributes == null)
                return;

            foreach (KeyValuePair<Enum, object> attribute in attributes)
            {
                base[attribute.Key] = attribute.Value;
            }
        }

        /// <summary>
        /// Sets every value to null and keeps the attributes.
        /// </summary>
        public void ClearValues()
        {
            foreach (Enum attribute in new List<Enum>(Keys))
            {
                base[attribute] = null;
            }
        }

        /// <summary>
        /// A shallow copy: the values themselves are shared.
        /// </summary>
        public JCAttributeCollection Clone()
        {
            return new JCAttributeCollection(this);
        }
    }
}
