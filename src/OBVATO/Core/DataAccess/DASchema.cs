/*
 * Base for versioned database schema steps: a subclass supplies a create script and registers its
 * tables, each with an enum key, a table name and a callback that fills a column mapper. Lookups
 * by entity key return the table name or a column name. The mapper for a table is built on its
 * first request by running the callback, then cached in the same dictionary entry. Create runs the
 * script only when the version recorded under the schema name is below this object's Version. It
 * then may grant rights on the database schema, and records the new version through
 * DABaseSchema_1_0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public abstract class DASchema
    {
        private const string c_baseSchemaName = "base";
        private const string c_schemaVersionTableName = "schema_version";
        protected const string c_schemaNameSeparator = @"\"; //Used for subversions elements not supported

        private OBVATO.Utilities.Logging.Logger m_logger;

        private Type m_schemaType;
        private string m_name;
        private DbStorage m_storage;
        /// <summary>
        /// Per entity key: the table name, the mapping callback, and the mapper built from it. The
        /// third item stays null until AttributesMapping first asks for that key.
        /// </summary>
        private Dictionary<Enum, Tuple<string, Action<StorageAttributesMapper>, StorageAttributesMapper>> m_tablesDef;

        protected abstract QueryBuilder BuildCreateQuery();

        public DASchema(Type schemaType, string name, Version version, DbStorage storage)
        {
            m_schemaType = schemaType;
            m_name = name;
            Version = version;
            m_storage = storage;
            m_tablesDef = new Dictionary<Enum, Tuple<string, Action<StorageAttributesMapper>, StorageAttributesMapper>>();
        }

        /// <summary>
        ///   Return table name for the specified entity
        /// </summary>
        public string TableName(Enum entityKey)
        {
            // Throws KeyNotFoundException for a key that was never registered. When the schema was
            // built without storage, that is every key; HasTable can be checked first.
            return m_tablesDef[entityKey].Item1;
        }

        public bool HasTable(Enum entityKey)
        {
            return m_tablesDef.ContainsKey(entityKey);
        }

        public IEnumerable<Enum> Entities
        {
            get { return m_tablesDef.Keys; }
        }

        public string ColumnName(Enum entityKey, Enum columnName)
        {
            // Goes through AttributesMapping, so asking for a column name can be what builds and
            // caches the whole mapper for the table.
            return AttributesMapping(entityKey).Get(columnName);
        }

        public StorageAttributesMapper AttributesMapping(System.Enum entityKey)
        {
            // On the first request for a key the callback fills a new mapper. Tuple is immutable,
            // so the entry is replaced with a new tuple that holds the built mapper, and later
            // calls return that same instance. The callback is a delegate made from a virtual
            // method on this object, so the mapper reflects the most derived override, no matter
            // which constructor registered the table.
            if (m_tablesDef[entityKey].Item3 == null)
            {
                StorageAttributesMapper mapper = new StorageAttributesMapper();
                m_tablesDef[entityKey].Item2(mapper);
                m_tablesDef[entityKey] = new Tuple<string, Action<StorageAttributesMapper>, StorageAttributesMapper>(
                    m_tablesDef[entityKey].Item1, m_tablesDef[entityKey].Item2, mapper);
            }
            return m_tablesDef[entityKey].Item3;
        }

        public OBVATO.Core.DataObjects.Status Create()
        {
            // Stays AlreadyExists when CanCreate is false. Otherwise the status comes from the
            // grant when one is made, and it becomes UnknownError if recording the version fails.
            OBVATO.Core.DataObjects.Status result = OBVATO.Core.DataObjects.Status.AlreadyExists;

            if (CanCreate()) {
                string commandText = BuildCreateQuery().CommandText;
                // If the script text is empty, execution is skipped but the grant and the version
                // registration still run. A step can therefore advance the recorded version
                // without changing the database.
                if (!string.IsNullOrEmpty(commandText)) {
                    using (System.Data.IDbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        command.CommandText = commandText;
                        // An exception here leaves Create before RegisterSchema is reached, so the
                        // recorded version is not advanced for this step.
                        command.ExecuteNonQuery();
                    }
                }
                if (!string.IsNullOrEmpty(m_name) && m_storage.SupportsPrivileges)
                {
                    // The grant targets only the database schema part of the name, for example
                    // "business" for "business\data_ledes".
                    result = m_storage.GrantToDatabaseOwner(GetDBSchemaName());
                }
                if (!DABaseSchema_1_0.RegisterSchema(m_name, Version, this.Storage))
                {
                    result = OBVATO.Core.DataObjects.Status.UnknownError;
                }
            }
            return result;
        }

        public Version GetCurrentVersion(string name) {
            return DABaseSchema_1_0.GetSchemaVersion(name, this.Storage);
        }

        public bool IsSchemaVersionTableExists() {
            using(LoggerHelper.CreateMethodLogger(Log,"IsSchemaVersionTableExists")) {
                string name = DASchema.c_schemaVersionTableName;
                // With schema names supported, the table is looked up as "base.schema_version";
                // otherwise it is looked up by the bare table name.
                if (m_storage.SupportsSchemaName) {
                    name = String.Format("{0}.{1}",DASchema.c_baseSchemaName,DASchema.c_schemaVersionTableName);
                }
                return m_storage.IsTableExist(name);
            }
        }

        /** Protected **/

        protected void AddTrackingMappings(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
            mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
            return;
        }

        protected void AddLifetimeMappings(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(LifetimeAttributes.Start, "start_date");
            mapper.AddMapping(LifetimeAttributes.End, "end_date");
            return;
        }

        protected void RegisterTable(Enum table, string name, Action<StorageAttributesMapper> mappings)
        {
            // Without storage no table is registered, so HasTable answers false, and TableName and
            // AttributesMapping throw for every key.
            if (m_storage == null)
            {
                return;
            }
            // Dictionary.Add throws ArgumentException for a key that is already present, so in a
            // chain of steps each key can be registered by only one constructor.
            m_tablesDef.Add(table, new Tuple<string, Action<StorageAttributesMapper>, StorageAttributesMapper>(name, mappings, null));

            return;
        }

        protected virtual bool CanCreate()
        {
            // System.Version compares numerically, component by component, so 1.9 < 1.10 holds. A
            // schema recorded at 1.13 lets a 1.14 object create, while one recorded at 1.14 or
            // later does not.
            return GetCurrentVersion(m_name) < Version;
        }

        /// <summary>
        /// Only builds the text of a SELECT that calls business.add_property_definition, passing
        /// seven arguments in the order shown. The data type enum is passed as its integer value,
        /// and nothing is executed here.
        /// </summary>
        protected string BuildPropertyDef(string englishDescr, string frenchDescr, int classId, int systemId, int groupId, bool canBeFilterd, PropertyDataType dataType)
        {
            QueryBuilder util = Storage.CreateQueryBuilder();

            util += "SELECT business.add_property_definition(";
            util += "   " + util.FormatParam(englishDescr,false);
            util += "  ," + util.FormatParam(frenchDescr,false);
            util += "  ," + util.FormatParam(classId, false);
            util += "  ," + util.FormatParam(systemId,false);
            util += "  ," + util.FormatParam(groupId,false);
            util += "  ," + util.FormatParam(canBeFilterd,false);
            util += "  ," + util.FormatParam((int)dataType,false);
            util += "  );";

            return util.CommandText;
        }

        /// <summary>
        /// Same pattern for list.add_classification_def, with eight arguments ending in
        /// versionTime. The caller decides whether and when to run the returned text.
        /// </summary>
        protected string BuildClassificationDef(string englishName, string frenchName, int systemId, bool isEditable, bool isObligatory, bool isUnique, bool isDeprecated, DateTime versionTime) {
            QueryBuilder util = Storage.CreateQueryBuilder();
            util += "SELECT list.add_classification_def(";
            util += "   " + util.FormatParam(englishName,false);
            util += "  ," + util.FormatParam(frenchName,false);
            util += "  ," + util.FormatParam(systemId,false);
            util += "  ," + util.FormatParam(isEditable,false);
            util += "  ," + util.FormatParam(isObligatory,false);
            util += "  ," + util.FormatParam(isUnique,false);
            util += "  ," + util.FormatParam(isDeprecated,false);
            util += "  ," + util.FormatParam(versionTime,false);
            util += "  );";

            return util.CommandText;
        }

        /// <summary>
        /// Builds the two-argument call to list.add_classification_def_link, with systemId first,
        /// then classId.
        /// </summary>
        protected string BuildClassificationDefLink(int systemId, int classId) {
            QueryBuilder util = Storage.CreateQueryBuilder();
            util += "SELECT list.add_classification_def_link(";
            util += "  " + util.FormatParam(systemId,false);
            util += "  ," + util.FormatParam(classId,false);
            util += "  );";

            return util.CommandText;
        }

        /** Public properties **/

        public Type SchemaType {
            get { return m_schemaType; }
        }

        /// <summary>
        /// Set by the constructor. CanCreate compares it with the recorded version, and Create
        /// records it after the script runs.
        /// </summary>
        public Version Version { get; protected set; }
        
        public string Name {
            get { return m_name; }
        }

        /** Protected properties **/

        protected DbStorage Storage {
            get { return m_storage; }
        }

        private string GetDBSchemaName() {
            // Cuts at the first backslash, so "business\data_ledes" gives "business"; a name
            // without one is returned whole.
            int splitChar = m_name.IndexOf(DASchema.c_schemaNameSeparator);
            if (splitChar > -1) {
                return m_name.Substring(0,splitChar);
            }
            else {
                return m_name;
            }
        }

        #region logger

        protected OBVATO.Utilities.Logging.Logger Log {
            get
            {
                // Created on the first use, then reused for the life of the object.
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DASchema");
                }
                return m_logger;
            }
        }

        #endregion

    }
}
