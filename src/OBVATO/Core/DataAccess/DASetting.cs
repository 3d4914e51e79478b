/*
 * Builds SQL text for the settings table, where each row is keyed by module, user, profile and
 * setting ids. Save instead runs the base.save_setting database function. Column names come from
 * the entity's attribute mapping through ColumnName and HasColumn. Integer keys are written
 * directly into the text, while names and values go through FormatParam. The user name given to
 * the constructor fills the created-by or modified-by column when the mapping has one. Every
 * method except Save only returns a query builder and does not execute it.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess {
    internal class DASetting : DataAccessBase
    {

        private OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// The public constructor binds to the Setting entity and records the user written into
        /// tracking columns.
        /// </summary>
        public DASetting(DbStorage storage, string currentUser) : base(BaseEntity.Setting, storage) {
            CurrentUser = currentUser;
        }

        /// <summary>
        /// Lets a derived class bind the same query logic to another entity.
        /// </summary>
        protected DASetting(Enum Entity, DbStorage storage, string currentUser) : base(Entity, storage) {
            CurrentUser = currentUser;
        }

        // ** PROPERTY METHOD BLOCK**
        protected string CurrentUser { get; set ; }


        // ** PUBLIC METHOD BLOCK **
        public Status Save(JCAttributeCollection attributes, SettingAttributes valueColumn) {
            // Builds the save_setting call and runs it through DoLoad with the attribute mappings
            // and the same collection, so whatever DoLoad reads back from the function's result
            // goes through the normal load path.
            QueryBuilder query = BuildSaveQuery(attributes,valueColumn);
            return DoLoad(query, AttributeMappings, attributes);
        }

        /// <summary>
        /// Selects a module's settings for one actor and profile, together with the rows stored
        /// under user 0 or profile 0. For example, module 3, actor 7 and profile 2 returns rows
        /// whose user is 7 or 0 and whose profile is 2 or 0. This query does not pick between
        /// overlapping rows.
        /// </summary>
        public virtual QueryBuilder BuildLoadQuery(int moduleId, int actorId, int profileId) {
            QueryBuilder result = Storage.CreateQueryBuilder();
            result += "SELECT *";
            result += "FROM " + TableName;
            result += "WHERE " + ColumnName(SettingAttributes.ModuleId) + "=" + moduleId.ToString();
            result += "      AND (" + ColumnName(SettingAttributes.UserId) + "=" + actorId.ToString();
            result += "           OR " + ColumnName(SettingAttributes.UserId) + "=" + 0.ToString();
            result += "          )";
            result += "      AND (" + ColumnName(SettingAttributes.ProfileId) + "=" + profileId.ToString();
            result += "           OR " + ColumnName(SettingAttributes.ProfileId) + "=" + 0.ToString();
            result += "          )";            
            return result;
        }

        /// <summary>
        /// Inserts one setting row and fills only the value column named by the attribute argument.
        /// The created_on column generated by the database is returned.
        /// </summary>
        public virtual QueryBuilder BuildInsertQuery(int settingId, string settingName, SettingAttributes attribute, int moduleId, int actorId, int profileId, object rawValue) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "INSERT INTO " + TableName;
            result += "           ("; 
            result += "            " + ColumnName(SettingAttributes.ModuleId);
            result += "           ," + ColumnName(SettingAttributes.UserId);
            result += "           ," + ColumnName(SettingAttributes.ProfileId);
            result += "           ," + ColumnName(SettingAttributes.SettingId);
            result += "           ," + ColumnName(SettingAttributes.Name);
            result += "           ," + ColumnName(attribute);
            // This condition must match the one that adds the value below. Otherwise the column
            // list and the VALUES list would have different lengths.
            if (HasColumn(TrackingAttributes.CreatedBy)) {
                result += "           ," + ColumnName(TrackingAttributes.CreatedBy);
            }
            result += "           )";
            result += "VALUES";
            result += "           (";
            result += "            " + moduleId.ToString();
            result += "           ," + actorId.ToString();
            result += "           ," + profileId.ToString();
            result += "           ," + settingId.ToString();
            result += "           ," + result.FormatParam(settingName,false);
            result += "           ," + result.FormatParam(rawValue,false);
            if (HasColumn(TrackingAttributes.CreatedBy))
            {
                result += "           ," + result.FormatParam(CurrentUser,false);
            }
            result += "           )";
            result += "RETURNING " + ColumnName(TrackingAttributes.CreatedOn);

            return result;
        }

        /// <summary>
        /// Updates the single value column of the row matched by all four keys, and returns its
        /// modified_on.
        /// </summary>
        public virtual QueryBuilder BuildUpdateQuery(int settingId, SettingAttributes attribute, int moduleId, int actorId, int profileId, object rawValue) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "UPDATE " + TableName;
            result += "SET " + ColumnName(attribute) + "=" + result.FormatParam(rawValue,false);
            // The modified-by column is set only when the mapping defines it, using the
            // constructor's user name.
            if (HasColumn(TrackingAttributes.ModifiedBy))
            {
                result += " ," + ColumnName(TrackingAttributes.ModifiedBy) + "=" + result.FormatParam(CurrentUser,false);
            }
            result += "WHERE " + ColumnName(SettingAttributes.ModuleId) + "=" + moduleId.ToString();
            result += "      AND " + ColumnName(SettingAttributes.UserId) + "=" + actorId.ToString();
            result += "      AND " + ColumnName(SettingAttributes.ProfileId) + "=" + profileId.ToString();
            result += "      AND " + ColumnName(SettingAttributes.SettingId) + "=" + settingId.ToString();
            result += "RETURNING " + ColumnName(TrackingAttributes.ModifiedOn);

            return result;
        }

        /// <summary>
        /// Deletes by the full four-part key, so the rows for user 0 or profile 0 are removed only
        /// when 0 is passed explicitly.
        /// </summary>
        public virtual QueryBuilder BuildDeleteQuery(int settingId, int moduleId, int actorId, int profileId) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "DELETE FROM " + TableName;
            result += "WHERE " + ColumnName(SettingAttributes.ModuleId) + "=" + moduleId.ToString();
            result += "      AND " + ColumnName(SettingAttributes.UserId) + "=" + actorId.ToString();
            result += "      AND " + ColumnName(SettingAttributes.ProfileId) + "=" + profileId.ToString();
            result += "      AND " + ColumnName(SettingAttributes.SettingId) + "=" + settingId.ToString();

            return result;
        }

        /// <summary>
        /// Counts rows with exactly this four-part key; unlike BuildLoadQuery, it does not fall
        /// back to user 0 or profile 0.
        /// </summary>
        public virtual QueryBuilder BuildCountQuery(int settingId, int moduleId, int actorId, int profileId) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "SELECT count(*)";
            result += "FROM " + TableName;
            result += "WHERE " + ColumnName(SettingAttributes.ModuleId) + "=" + moduleId.ToString();
            result += "   AND " + ColumnName(SettingAttributes.UserId) + "=" + actorId.ToString();
            result += "   AND " + ColumnName(SettingAttributes.ProfileId) + "=" + profileId.ToString();
            result += "   AND " + ColumnName(SettingAttributes.SettingId) + "=" + settingId.ToString();

            return result;
        }

        /// <summary>
        /// Selects one value column for the exact four-part key, with no fallback to the rows for
        /// user 0 or profile 0.
        /// </summary>
        public virtual QueryBuilder BuildLoadSettingValue(int settingId, SettingAttributes attribute, int moduleId, int actorId, int profileId) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "SELECT " + ColumnName(attribute);
            result += "FROM " + TableName;
            result += "WHERE " + ColumnName(SettingAttributes.ModuleId) + "=" + moduleId.ToString();
            result += "   AND " + ColumnName(SettingAttributes.UserId) + "=" + actorId.ToString();
            result += "   AND " + ColumnName(SettingAttributes.ProfileId) + "=" + profileId.ToString();
            result += "   AND " + ColumnName(SettingAttributes.SettingId) + "=" + settingId.ToString();

            return result;
        }

        /// <summary>
        /// Filters only by name, so it matches every row with that name across all modules, users
        /// and profiles.
        /// </summary>
        public virtual QueryBuilder BuildLoadSettingValueByName(SettingAttributes attribute, string name) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "SELECT " + ColumnName(attribute);
            result += "FROM " + TableName;
            result += "WHERE " + ColumnName(SettingAttributes.Name) + "=" + result.FormatParam(name,false);

            return result;
        }

        /// <summary>
        /// Returns a module's rows with the given name for every user and profile.
        /// </summary>
        internal QueryBuilder BuildLoadAllQuery(int moduleId, string name) {
            QueryBuilder result = Storage.CreateQueryBuilder();

            result += "SELECT *";
            result += "FROM " + TableName;
            result += "WHERE " + ColumnName(SettingAttributes.ModuleId) + "=" + moduleId.ToString();
            result += " AND ";
            result += ColumnName(SettingAttributes.Name) + "=" + result.FormatParam(name,false);

            return result;
        }

        /// <summary>
        /// The eight arguments are positional and must stay in the order save_setting expects: the
        /// four ids, the name, the row version, the target column name and the value.
        /// </summary>
        private QueryBuilder BuildSaveQuery(JCAttributeCollection attributes, SettingAttributes valueColumn) {
            string c_function = "SELECT * FROM base.save_setting(";
            QueryBuilder result = Storage.CreateQueryBuilder() + c_function;
            result += result.FormatParam(attributes[SettingAttributes.ModuleId],false) + ",";
            result += result.FormatParam(attributes[SettingAttributes.UserId],false) + ",";
            result += result.FormatParam(attributes[SettingAttributes.ProfileId],false) + ",";
            result += result.FormatParam(attributes[SettingAttributes.SettingId],false) + ",";
            result += result.FormatParam(attributes[SettingAttributes.Name],false) + ",";
            result += result.FormatParam(attributes[SettingAttributes.RowVersion],false) + ",";
            // The value column travels as a string argument, so the database function chooses
            // which column to write.
            result += result.FormatParam(ColumnName(valueColumn),false) + ",";
            // The value is first converted by CustomAttributeToString so that numbers are
            // formatted independently of the current culture.
            result += result.FormatParam(CustomAttributeToString(attributes[valueColumn]),false);
            result += ");";
            return result;
        }

        /// <summary>
        /// Prepares a setting value for FormatParam. DateTime values are passed through unchanged,
        /// and doubles become invariant-culture text. Any other non-null value becomes its ToString
        /// text, and null stays null.
        /// </summary>
        private object CustomAttributeToString(object value) {
            if (value is DateTime) {
                return value;
            }
            else if (value is double?) {
                double? dvalue = value as double?;
                if (!dvalue.HasValue) {
                    return value.ToString();
                }
                // The invariant culture keeps a dot as the decimal separator; for example, 1.5
                // becomes "1.5" even where the current culture would write "1,5".
                return dvalue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (value != null)
            {
                return value.ToString();
            }
            else
            {
                return null;
            }
        }


        #region logger
        /// <summary>
        /// Creates the logger on first use and then reuses it for later accesses.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DASetting");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
