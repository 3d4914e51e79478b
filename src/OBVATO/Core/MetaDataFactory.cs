using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// The creators of the metadata types, by type name, as their MetaDataFactoryRegister
    /// registered them.
    /// </summary>
    public class MetaDataFactory : Singleton<MetaDataFactory>
    {
        private readonly Dictionary<string, Func<BaseMetaData>> m_Creators = new Dictionary<string, Func<BaseMetaData>>();
        private readonly object m_Lock = new object();

        private MetaDataFactory()
        {
        }

        /// <summary>
        /// Registers the creator of a type; a later registration of the same type replaces it.
        /// </summary>
        public void Register(Type type, Func<BaseMetaData> creator)
        {
            lock (m_Lock)
            {
                m_Creators[type.Name] = creator;
            }
        }

        public bool IsRegistered(string typeName)
        {
            EnsureRegistered();
            lock (m_Lock)
            {
                return typeName != null && m_Creators.ContainsKey(typeName);
            }
        }

        /// <summary>
        /// A new instance of the registered type of that name; null when none is registered.
        /// </summary>
        public BaseMetaData Create(string typeName)
        {
            EnsureRegistered();
            Func<BaseMetaData> creator = null;
            lock (m_Lock)
            {
                if (typeName != null)
                    m_Creators.TryGetValue(typeName, out creator);
            }
            return creator?.Invoke();
        }

        /// <summary>
        /// The registers run with the other IRegister classes when the program starts.
        /// </summary>
        private static void EnsureRegistered()
        {
            if (!CoreInitializer.IsInitiazed)
                CoreInitializer.Intialize();
        }
    }
}
