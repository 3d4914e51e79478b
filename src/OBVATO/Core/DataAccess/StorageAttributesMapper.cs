/*
 * Keeps a two-way mapping between enum attribute keys and their storage names in two dictionaries
 * that are updated together, so either side can be looked up, tested or removed. Merge pulls in
 * another mapper's entries, and the two Build/Construct methods turn the enum keys into a
 * JCAttributeCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataAccess
{  
    public class StorageAttributesMapper
    {
        #region Construction

        public StorageAttributesMapper()
        {
            m_storageToKey = new Dictionary<string, Enum>();
            m_keyToStorage = new Dictionary<Enum, string>();
        }

        #endregion

        #region Public Methods

        public string Get(Enum attribute)
        {
            // Indexer lookup, so an unmapped attribute throws KeyNotFoundException rather than
            // returning null; call Contains first when unsure.
            return m_keyToStorage[attribute];
        }

        public Enum Get(string name)
        {
            return m_storageToKey[name];
        }

        public bool Contains(Enum attribute)
        {
            return m_keyToStorage.ContainsKey(attribute);
        }

        public bool Contains(string name)
        {
            return m_storageToKey.ContainsKey(name);
        }

        public void Merge(StorageAttributesMapper attributes)
        {
            if (attributes == null)
            {
                return;
            }

            // Entries from the other mapper overwrite ours on a clashing key; a null mapper leaves
            // this one unchanged.
            attributes.m_keyToStorage.ToList().ForEach(x => { m_keyToStorage[x.Key] = x.Value; });
            attributes.m_storageToKey.ToList().ForEach(x => { m_storageToKey[x.Key] = x.Value; });
        }

        public void AddMapping(Enum attribute, string name)
        {
            // Both directions are written together so Get(Enum) and Get(string) stay consistent;
            // an existing key is overwritten, not rejected.
            m_keyToStorage[attribute] = name;
            m_storageToKey[name] = attribute;
        }

        // Remove the mapping in either direction
        public void RemoveMapping(Enum attribute)
        {
            // The name must be looked up before the enum entry is removed, and Get throws if the
            // attribute is not mapped.
            m_storageToKey.Remove(Get(attribute));
            m_keyToStorage.Remove(attribute);
        }

        // Remove the mapping in either direction
        public void RemoveMapping(string name)
        {
            m_keyToStorage.Remove(Get(name));
            m_storageToKey.Remove(name);
        }

        //Build an empty attribute collection for all attributes in the map.
        public JCAttributeCollection BuildAttributeCollection()
        {
            var attributes = new JCAttributeCollection();
            foreach (var attribute in m_keyToStorage.Keys)
            {
                // Each mapped attribute gets a null value, giving an empty collection that callers
                // fill in later.
                attributes.Add(attribute, null);
            }
            return attributes;
        }

        //Construct an AttributeCollection that contains a mapping for every Enum used as a Key
        public JCAttributeCollection ConstructAttributeCollection()
        {
            Type classType = null;
            var attribs = new JCAttributeCollection();

            // Sort by Enum types and then add.
            // Note:Do it to prevent wasting time in Enum Type construction
            foreach (var enumItem in m_keyToStorage.Keys.OrderBy(x => x.GetType().ToString()))
            {
                var type = enumItem.GetType();
                // Keys are sorted by type name, so each enum type is added once: keys A.X, B.Y,
                // A.Z sort to A.X, A.Z, B.Y and add types A then B.
                if (type != classType)
                {
                    attribs.Add(type);
                }
                classType = type;
            }
            return attribs;
        }

        #endregion

        #region Public Properties

        public IEnumerable<Enum> AttributeKeys
        {
            get { return m_keyToStorage.Keys; }
        }

        #endregion

        #region Private Attributes
        
        Dictionary<string, Enum> m_storageToKey;
        Dictionary<Enum, string> m_keyToStorage;

        #endregion
    }
}
