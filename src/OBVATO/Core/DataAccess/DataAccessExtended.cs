using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to objects kept in a main table plus one extension table of their kind, both
    /// rows under the same id (an actor in business.actor and business.physical_actor or
    /// business.moral_actor). Reads join every extension table on the id (USING, so the id column
    /// comes once and a row of any kind reads whole); a save writes the main row first, which
    /// gives a new object its id, then the row of the object's kind; a delete marks the main row.
    /// </summary>
    internal abstract class DataAccessExtended : DataAccessBase
    {
        private readonly Table m_main;
        private readonly Dictionary<Enum, Table> m_extensions = new Dictionary<Enum, Table>();

        protected DataAccessExtended(Enum mainEntity, Enum[] extensionEntities, DbStorage storage)
            : base(new List<Enum>(new[] { mainEntity }.Concat(extensionEntities)), storage)
        {
            m_main = new Table(mainEntity, storage, this);
            foreach (Enum entity in extensionEntities)
            {
                m_extensions[entity] = new Table(entity, storage, this);
            }
        }

        /// <summary>
        /// The extension entity of the object's kind; null when it has none.
        /// </summary>
        protected abstract Enum ExtensionEntity(JCAttributeCollection attributes);

        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            string id = ColumnName(StandardAttributes.Id);
            return TableName + string.Concat(m_extensions.Values.Select(x => " LEFT JOIN " + x.TableName + " USING (" + id + ")"));
        }

        internal override void DoSave(JCAttributeCollection attributes, bool isNew)
        {
            m_main.Save(attributes, isNew);

            Enum entity = ExtensionEntity(attributes);
            Table extension;
            if (entity != null && m_extensions.TryGetValue(entity, out extension))
            {
                extension.Save(attributes, isNew);
            }

            DoLoad(Convert.ToInt32(attributes[StandardAttributes.Id]), attributes);
        }

        /// <summary>
        /// One of the tables, saved alone.
        /// </summary>
        private class Table : DataAccessBase
        {
            private readonly DataAccessExtended m_owner;

            public Table(Enum entity, DbStorage storage, DataAccessExtended owner)
                : base(entity, storage)
            {
                m_owner = owner;
            }

            /// <summary>
            /// A value is written and read back as the object's data access converts it (an address's
            /// format by its name...).
            /// </summary>
            public override object FromAttribute(Enum attribute, object value)
            {
                return m_owner.FromAttribute(attribute, value);
            }

            public override object ToAttribute(Enum attribute, object value)
            {
                return m_owner.ToAttribute(attribute, value);
            }

            /// <summary>
            /// A new row is inserted with the id already given; an existing row is updated only
            /// when the object holds a value for one of its columns.
            /// </summary>
            public void Save(JCAttributeCollection attributes, bool isNew)
            {
                if (isNew || AttributeMappings.AttributeKeys.Any(x => !(x is StandardAttributes) && attributes.ContainsKey(x) && attributes[x] != null && CanSaveAttribute(x)))
                {
                    DoSave(attributes, isNew);
                }
            }
        }
    }
}
