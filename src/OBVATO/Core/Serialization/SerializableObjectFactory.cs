using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// The creators of the serializable types, by type name (version suffix included).
    /// </summary>
    public class SerializableObjectFactory : Singleton<SerializableObjectFactory>
    {
        private readonly Dictionary<string, Func<SerializableObject>> m_Creators = new Dictionary<string, Func<SerializableObject>>();
        private readonly object m_Lock = new object();

        private SerializableObjectFactory()
        {
        }

        public void Register(Type type, Func<SerializableObject> creator)
        {
            lock (m_Lock)
            {
                m_Creators[type.Name] = creator;
            }
        }

        /// <summary>
        /// A new instance of the type registered under that name; null when none is.
        /// </summary>
        public SerializableObject Create(string typeName)
        {
            if (!CoreInitializer.IsInitiazed)
                CoreInitializer.Intialize();

            Func<SerializableObject> creator = null;
            lock (m_Lock)
            {
                if (typeName != null)
                    m_Creators.TryGetValue(typeName, out creator);
            }
            return creator?.Invoke();
        }
    }
}
