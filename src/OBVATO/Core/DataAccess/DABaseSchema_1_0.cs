/*
 * Manages the "base" database schema at version 1.0. It registers the settings, modules and
 * schema-version tables with their attribute-to-column mappings, and supplies the script that
 * creates them. It also reads and writes the schema-version rows that record which version of each
 * named schema is installed. Reads check the storage's version cache first, and a stored version
 * that is read or written refreshes that cache, so CanCreate can skip the database once a version
 * at least as new as this object's is cached. In the static helpers, database errors are swallowed
 * and become a 0.0 version or a false result.
 */
using System;
using System.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using CoreSchemaRes_1_0 = OBVATO.Core.DataAccess.Schema.Base.BaseSchemaRes_1_0;

namespace OBVATO.Core.DataAccess {

    internal class DABaseSchema_1_0 : DASchema {
        /// <summary>
        /// Schema name used as the cache key and in the existence check. It is a mutable static
        /// field, so assigning it changes the name seen by every instance and by the static
        /// helpers.
        /// </summary>
        public static string c_name = "base";
        private const string c_SchemaVersionTable = "base.schema_version";

        private Logger m_logger;

        /// <summary>
        /// Returns the installed version of the named schema. A cached value wins. Otherwise the
        /// version column is read from base.schema_version, and 0.0 is returned when there is no
        /// row, no table or any other error.
        /// </summary>
        public static Version GetSchemaVersion(string name, DbStorage storage) {
            Version result;
            result = storage.GetCachedSchemaVersion(name);
            if (result != null) {
                return result;
            }
            else {
                // 0.0 stands for "not installed"; RegisterSchema tests for exactly this value to
                // choose between INSERT and UPDATE.
                result = new Version(0, 0);
            }
            try {
                QueryBuilder tempQuery = storage.CreateQueryBuilder();
                tempQuery += "SELECT version";
                tempQuery += "FROM base.schema_version";
                // The name goes through FormatParam rather than being pasted into the text, unlike
                // the integer keys in DASetting.
                tempQuery += "WHERE name=" + tempQuery.FormatParam(name,false);
                using (IDbCommand command = storage.CreateCommand()) {
                    command.CommandType = CommandType.Text;
                    command.CommandText = tempQuery.CommandText;
                    object value = null;
                    value = command.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches, so an unregistered name keeps
                    // 0.0 and is not cached, and the next call queries again. A stored "1.2"
                    // becomes Version 1.2. A malformed string throws inside the try, and the
                    // result stays 0.0.
                    if (value is string) {
                        result = new Version((string)value);
                        storage.SetCachedSchemaVersion(name, result);
                    }
                }
            }
            catch (Exception) {
                //No error..table does not exists
            }
            return result;
        }

        protected override bool CanCreate() {

            // Check cache first
            Version currentVersion = Storage.GetCachedSchemaVersion(DABaseSchema_1_0.c_name);
            // If the cache already holds this version or a newer one, creation is skipped without
            // touching the database. For example, a cached 1.0 against this object's 1.0 returns
            // false.
            if (currentVersion != null && currentVersion >= this.Version) {
                return false;
            }

            bool result = false;
            using (IDbCommand command = Storage.CreateCommand()) {
                command.CommandType = CommandType.Text;
                // Asks information_schema whether a schema named c_name exists, and converts the
                // scalar to a boolean.
                command.CommandText = "SELECT EXISTS(SELECT 1 FROM information_schema.schemata WHERE schema_name = '" +
                                                    DABaseSchema_1_0.c_name + "');";
                // A missing schema always means it can be created. When the schema exists, the
                // base class makes the decision.
                if (!Convert.ToBoolean(command.ExecuteScalar())) {
                    result = true;
                }
                else {
                    result = base.CanCreate();
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the given version for a named schema and returns false on any failure. For
        /// example, "x" at 1.2 with no row inserts; a later "x" at 1.3 sees the cached 1.2, which
        /// is not 0.0, and updates.
        /// </summary>
        public static bool RegisterSchema(string name, Version version, DbStorage storage) {
            bool result = true;
            try {
                QueryBuilder util = storage.CreateQueryBuilder();
                // The column names come from the SchemaVersion mapping that
                // BuildSchemaVersionMapping fills, so these statements follow any change made
                // there.
                StorageAttributesMapper schemaVersionMapping = storage.GetAttributesMapping(BaseEntity.SchemaVersion);
                // Version 1.0, or the first version of a schema that has no row yet (one whose
                // versions start above 1.0), inserts a row. Any other version updates it.
                if (version.Equals(new Version(1, 0)) || GetSchemaVersion(name, storage) == new Version(0, 0)) {
                    util += "INSERT INTO " + storage.TableName(BaseEntity.SchemaVersion);
                    util += "           ("; 
                    util += "            " + schemaVersionMapping.Get(SchemaVersionAttributes.Name);
                    util += "           ," + schemaVersionMapping.Get(SchemaVersionAttributes.Version);
                    util += "           )";
                    util += "       VALUES(" + util.FormatParam(name,false) + "," + util.FormatParam(version.ToString(),false) + ")";
                }
                else {
                    util += "UPDATE " + storage.TableName(BaseEntity.SchemaVersion);
                    util += "SET " + schemaVersionMapping.Get(SchemaVersionAttributes.Version) + "=" + util.FormatParam(version.ToString(),false);
                    util += "WHERE " + schemaVersionMapping.Get(SchemaVersionAttributes.Name) + "=" + util.FormatParam(name,false);
                }
                using (IDbCommand command = storage.CreateCommand()) {
                    command.CommandType = CommandType.Text;
                    command.CommandText = util.CommandText;
                    command.ExecuteNonQuery();
                    // The cache is updated only after ExecuteNonQuery returns, so a failed write
                    // leaves the previously cached version in place.
                    storage.SetCachedSchemaVersion(name, version);
                }
            }
            catch (Exception) {
                // Exceptions are not logged or rethrown; callers learn of a failure only through
                // this false result.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The public constructor fixes the version at 1.0.
        /// </summary>
        public DABaseSchema_1_0(DbStorage storage)
            : this(storage, new Version(1, 0)) {
        }

        /// <summary>
        /// Derived schema versions pass their own version here and inherit these three table
        /// registrations.
        /// </summary>
        protected DABaseSchema_1_0(DbStorage storage, Version version)
            : base(typeof(BaseEntity), DABaseSchema_1_0.c_name, version, storage) {

            // Each table is tied to an entity value, a table name and a callback that fills its
            // column mapping.
            RegisterTable(BaseEntity.Setting, "base.settings", BuildSettingMapping);
            RegisterTable(BaseEntity.Module, "base.modules", BuildModuleMapping);
            RegisterTable(BaseEntity.SchemaVersion, DABaseSchema_1_0.c_SchemaVersionTable, BuildSchemaVersionMapping);

            return;
        }

        /// <summary>
        /// Sets this object's Version property to 0.0 and returns that value, whatever name is
        /// given.
        /// </summary>
        public Version GetSchemaVersion(string name) {
            Version = new Version(0, 0);
            return Version;
        }

        /// <summary>
        /// Concatenates the four resource scripts in a fixed order: schema, stored procedures,
        /// tables, then data. The data comes after the tables it fills.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() {
            QueryBuilder result = Storage.CreateQueryBuilder();
            result += CoreSchemaRes_1_0.schema;
            result += CoreSchemaRes_1_0.storedprocs;
            result += CoreSchemaRes_1_0.tables;
            result += CoreSchemaRes_1_0.data;
            return result;
        }

        /// <summary>
        /// Virtual, so a later schema version can override it to extend or change the settings
        /// columns.
        /// </summary>
        protected virtual void BuildSettingMapping(StorageAttributesMapper mapper) {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
            mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
            mapper.AddMapping(SettingAttributes.ModuleId, "module_id");
            mapper.AddMapping(SettingAttributes.UserId, "user_id");
            mapper.AddMapping(SettingAttributes.ProfileId, "profile_id");
            mapper.AddMapping(SettingAttributes.SettingId, "setting_id");
            mapper.AddMapping(SettingAttributes.Name, "name");
            mapper.AddMapping(SettingAttributes.BooleanValue, "boolean_value");
            mapper.AddMapping(SettingAttributes.IntegerValue, "integer_value");
            mapper.AddMapping(SettingAttributes.DoubleValue, "double_value");
            mapper.AddMapping(SettingAttributes.TimeStampValue, "timestamp_value");
            mapper.AddMapping(SettingAttributes.TextValue, "text_value");
            return;
        }

        public void BuildModuleMapping(StorageAttributesMapper mapper) {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
            mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
            mapper.AddMapping(ModuleAttributes.Name, "name");
            mapper.AddMapping(ModuleAttributes.SettingsVersion, "settings_version");
            mapper.AddMapping(ModuleAttributes.SettingsModifiedOn, "modified_on");
            return;
        }

        /// <summary>
        /// RegisterSchema reads the Name and Version columns from this mapping when it builds its
        /// INSERT and UPDATE statements.
        /// </summary>
        private void BuildSchemaVersionMapping(StorageAttributesMapper mapper) {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
            mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
            mapper.AddMapping(SchemaVersionAttributes.Name, "name");
            mapper.AddMapping(SchemaVersionAttributes.Version, "version");
        }

        #region logger

        /// <summary>
        /// Creates the logger on first use and then reuses it for later accesses.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log {
            get {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_0");
                }
                return m_logger;
            }
        }

        #endregion

    }
}
