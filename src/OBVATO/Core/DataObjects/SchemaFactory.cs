using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Finds schema versions by class name ("BusinessSchema_1_26"), among the Schema classes of
    /// the loaded OBVATO assemblies.
    /// </summary>
    public class SchemaFactory : Singleton<SchemaFactory>
    {
        private readonly object m_lock = new object();
        private Dictionary<string, Type> m_types;
        private readonly Dictionary<string, Schema> m_shared = new Dictionary<string, Schema>();

        private SchemaFactory()
        {
        }

        /// <summary>
        /// A new instance of the named schema version; null for an unknown name.
        /// </summary>
        public Schema CreateByName(string name)
        {
            Type type;
            if (name == null || !Types.TryGetValue(name, out type))
                return null;

            return (Schema)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// One instance per name, shared by every schema that names it as parent or dependency,
        /// so a chain of versions is built once.
        /// </summary>
        internal Schema GetShared(string name)
        {
            lock (m_lock)
            {
                Schema schema;
                if (!m_shared.TryGetValue(name, out schema))
                {
                    schema = CreateByName(name);
                    m_shared[name] = schema;
                }
                return schema;
            }
        }

        private Dictionary<string, Type> Types
        {
            get
            {
                lock (m_lock)
                {
                    if (m_types == null)
                    {
                        m_types = new Dictionary<string, Type>();
                        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x => x.FullName.StartsWith("OBVATO")))
                        {
                            foreach (Type type in AssemblyTypes.ConcreteClassesOf(typeof(Schema), assembly))
                            {
                                m_types[type.Name] = type;
                            }
                        }
                    }
                    return m_types;
                }
            }
        }
    }
}
