using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The tables of a storage: for each entity (BusinessEntity.Note, BaseEntity.Setting...) the
    /// schema data-access instance that registered it, which gives the table name and the
    /// column mapping. When versions of one schema name register the same entity, the highest
    /// version's table and mapping are kept; between different schema names the first one stays.
    /// </summary>
    public class DbStorageMapper
    {
        private readonly Dictionary<Enum, DASchema> m_tables = new Dictionary<Enum, DASchema>();

        public void Register(DASchema schema)
        {
            foreach (Enum entity in schema.Entities)
            {
                DASchema current;
                if (!m_tables.TryGetValue(entity, out current)
                    || (current.Name == schema.Name && current.Version < schema.Version))
                {
                    m_tables[entity] = schema;
                }
            }
        }

        public bool HasTable(Enum entityKey)
        {
            return m_tables.ContainsKey(entityKey);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an entity no schema registered.
        /// </summary>
        public string TableName(Enum entityKey)
        {
            return m_tables[entityKey].TableName(entityKey);
        }

        public StorageAttributesMapper AttributesMapping(Enum entityKey)
        {
            return m_tables[entityKey].AttributesMapping(entityKey);
        }
    }
}
