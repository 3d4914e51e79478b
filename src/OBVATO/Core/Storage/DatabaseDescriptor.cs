/*
 * Describes a database by its concrete kind and the set of schemas it holds, and converts that
 * description to and from a serializable form. Subclasses fill the schema list in BuildSchemasList
 * through AddSchema, which skips a schema whose type is already present. During construction only,
 * and if the caller asked for it, that check also searches the parents and dependencies of
 * existing schemas. Serializing flattens schemas, parents and dependencies into one list of type
 * names, keeping the highest version per data-access name; deserializing re-creates the descriptor
 * by type name and adds those schemas back.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Serialization;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Storage
{
    public abstract class DatabaseDescriptor
    {
        /// <summary>
        /// A null name leaves every field at its default, so no schema list is created.
        /// </summary>
        public DatabaseDescriptor(string name, Boolean checkParentAndDependencies)
        {
            if (name != null)
            {
                Name = name;

                m_schemas = new List<Schema>();

                // The flag is on only while BuildSchemasList runs and is cleared afterwards, so
                // later AddSchema calls compare direct schema types only.
                m_checkParentAndDependencies = checkParentAndDependencies;

                BuildSchemasList();

                m_checkParentAndDependencies = false;
            }
        }

        protected abstract void BuildSchemasList();

        private Boolean HasSchema(Type schemaType)
        {
            return HasSchema(schemaType, m_schemas);
        }

        public virtual Boolean IsKindOf(DbStorage storage)
        {
            return false;
        }

        /// <summary>
        /// Any failure, whether an unresolvable kind, a constructor error or a wrong type, is
        /// logged and answered with a JCDb built from the same name with the flag set. Callers
        /// therefore get neither null nor an exception.
        /// </summary>
        public static DatabaseDescriptor CreateDatabaseDescriptor(string dbKind,
                                                                  string name,
                                                                  bool checkParentAndDependencies = true)
        {
            try
            {
                Type type;

                if (!IsDataKindValid(dbKind, out type))
                {
                    throw new System.Exception("Unknown database kind : " + dbKind);
                }

                // The resolved type must have a public constructor taking a string and a bool, in
                // that order.
                var res = Activator.CreateInstance(type, new Object[] { name, checkParentAndDependencies });

                if (res == null || !(res is DatabaseDescriptor))
                {
                    throw new Exception("Invalid database kind : " + dbKind);
                }

                return res as DatabaseDescriptor;
            }
            catch (Exception exception)
            {
                Logger.GetLogger("OBVATO.CoreCoreModule").Error(exception);
                 
                return new JCDb(name, true);
            }
        }

        public static Boolean IsDataKindValid(string kind)
        {
            Type type = null;
            return IsDataKindValid(kind, out type);
        }

        private static Boolean IsDataKindValid(string kind, out Type type)
        {
            // The kind is tried first as given, then as a type name in this namespace.
            // Type.GetType finds a name that is not assembly-qualified only in the calling
            // assembly or the core library.
            Type t = Type.GetType(kind);

            if (t == null)
            {
                t = Type.GetType("OBVATO.Core.Storage." + kind);
            }

            type = t;

            return t != null;
        }

        public void AddSchema(string schemaName)
        {
            Schema schema = SchemaFactory.Instance.CreateByName(schemaName);

            if (schema != null && !HasSchema(schema.GetType()))
            {
                m_schemas.Add(schema);
            }
        }

        public string Name { get; private set; }
        public IEnumerable<Schema> Schemas { get { return m_schemas; } }

        private Boolean HasSchema(Type schemaType, IEnumerable<Schema> schemas)
        {
            // Depth-first search; with the flag set, a type counts as present if it appears at any
            // depth among an existing schema's parents or dependencies.
            foreach (Schema schema in schemas)
            {
                if (schema.GetType() == schemaType)
                {
                    return true;
                }

                if (m_checkParentAndDependencies)
                {
                    if (schema.Parents.Any() && HasSchema(schemaType, schema.Parents))
                    {
                        return true;
                    }

                    if (schema.Dependencies.Any() && HasSchema(schemaType, schema.Dependencies))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void BuildFlatList(IEnumerable<Schema> schemas)
        {
            foreach (Schema schema in schemas)
            {
                Schema item = null;
                DASchema a = schema.GetDataAccessInstance();                
                // Keeps one schema per data-access name, the one with the highest version.
                // Example: seeing versions 1, then 3, then 2 of the same name leaves version 3,
                // since only a strictly higher version replaces the stored one.
                if (!m_flatList.TryGetValue(a.Name, out item) || item.GetVersion() < a.Version)
                    m_flatList[a.Name] = schema;

                if (schema.Parents != null)
                    BuildFlatList(schema.Parents);

                if (schema.Dependencies != null)
                    BuildFlatList(schema.Dependencies);
            }
        }

        internal SerializableDatabaseDescriptor ToSerializableDatabaseDescriptor()
        {
            m_flatList = new Dictionary<string, Schema>();
            BuildFlatList(m_schemas);

            return new SerializableDatabaseDescriptor
            {
                DatabaseDescriptorTypename = this.GetType().AssemblyQualifiedName,
                Schemas = m_flatList.Values.Select(x => x.GetType().Name).ToArray()
            };
        }

        internal static DatabaseDescriptor FromSerializableDatabaseDescriptor(SerializableDatabaseDescriptor databaseDescriptor, string databaseName)
        {
            // Passing false means the subclass's own BuildSchemasList runs without the deeper
            // duplicate check. The stored schemas are then added on top, skipping any whose type
            // is already present.
            DatabaseDescriptor desc = DatabaseDescriptor.CreateDatabaseDescriptor(databaseDescriptor.DatabaseDescriptorTypename, databaseName, false);

            foreach (string schemaName in databaseDescriptor.Schemas)
            {
                if (schemaName != null)
                {
                    desc.AddSchema(schemaName);
                }
            }
            return desc;
        }

        private List<Schema> m_schemas;
        private Boolean m_checkParentAndDependencies;

        // used to serialize this object
        private Dictionary<string, Schema> m_flatList;
    }
}
