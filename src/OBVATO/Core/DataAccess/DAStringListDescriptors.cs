/*
 * Reads and writes rows of the list.string_list table, where each row describes one string list by
 * its type name, name string id and flags. The Load overload records a row filter and a column
 * mode in fields and then calls the inherited Load; DoLoad reads those fields to build its SELECT,
 * and ProcessRecord turns each row into a StringListDescriptor. DoSave writes added items and then
 * updated items through one shared command. Each item is written with a single statement that
 * first creates its id sequences and then updates the row by type or inserts it. The filter fields
 * stay set on the instance after a call, so they also apply to later loads through it.
 */
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;


namespace OBVATO.Core.DataAccess
{
    using DataObjects;

    internal class DAStringListDescriptors : DAStringListBase<StringListDescriptors>
    {
        private const string c_tableName = "list.string_list";

        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        private Logger m_logger = null;
        /// <summary>
        /// Loaded again on every DoLoad call. ProcessRecord uses it to turn the integer name column
        /// into a LocalizableString.
        /// </summary>
        private LocalizableStringList m_stringListNames;
        /// <summary>
        /// Chooses the WHERE clause in DoLoad: SystemOnly, UserOnly, or no filter for any other
        /// value.
        /// </summary>
        private LocalizableStringList.LoadOption m_loadOption;
        /// <summary>
        /// When true, DoLoad selects only type and modified_on, and ProcessRecord builds
        /// descriptors from those two columns alone.
        /// </summary>
        private bool m_forModifiedOnOnly;

        /// <summary>
        /// Constructor for loading all records.
        /// </summary>
        /// <param name="storage"></param>
        public DAStringListDescriptors(Storage.DbStorage storage) : base(storage) 
        {
            // m_forModifiedOnOnly keeps its default of false, so this constructor reads full rows
            // with no filter.
            m_loadOption = LocalizableStringList.LoadOption.Both;
        }

        /// <summary>
        /// load with lookup option.
        /// </summary>
        /// <param name="stringListDescriptors"></param>
        /// <param name="loadOption"></param>
        /// <param name="forModifiedOnOnly"></param>
        /// <returns></returns>
        public Status Load(StringListDescriptors stringListDescriptors, LocalizableStringList.LoadOption loadOption, bool forModifiedOnOnly = false)
        {
            // Neither field is reset after the load, so a later call to the inherited Load on this
            // instance reuses these values.
            m_loadOption = loadOption;
            m_forModifiedOnOnly = forModifiedOnOnly;
            return Load(stringListDescriptors);
        }



        internal override void DoLoad(StringListDescriptors stringListDescriptors)
        {
            // Describes the string list that holds the names of all string lists. Only its system
            // entries are loaded, so a name id missing from that set gives a null display name in
            // ProcessRecord.
            var stringListNameDesc = new StringListDescriptor("string_list_name", null, true);
            Context context = new Context();
            context.Storage = m_storage;
            m_stringListNames = new LocalizableStringList(stringListNameDesc, context);
            m_stringListNames.Load(LocalizableStringList.LoadOption.SystemOnly);

            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                // The column list must match the branch in ProcessRecord. With the full SELECT,
                // ProcessRecord reads id, type, name, is_system_only, has_sub_string_list,
                // modified_on and, on newer schemas, default_rank.
                string selectStatement = this.m_forModifiedOnOnly ? "SELECT type, modified_on " : "SELECT * ";

                if (m_loadOption == LocalizableStringList.LoadOption.SystemOnly)
                {
                    command.CommandText = selectStatement + "FROM " + c_tableName + " WHERE is_system_only = true;";
                }
                else if (m_loadOption == LocalizableStringList.LoadOption.UserOnly)
                {
                    command.CommandText = selectStatement + "FROM " + c_tableName + " WHERE is_system_only = false;";
                }
                else
                {
                    // Used for LoadOption.Both and for any other value not tested above.
                    command.CommandText = selectStatement + " FROM " + c_tableName + ";";
                }

                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // ProcessRecord does not add a row whose name id is missing from
                            // m_stringListNames. Its NotFound status is not passed back from here.
                            ProcessRecord(reader, stringListDescriptors);
                        }
                    }
                }
            }
        }

        internal override void DoSave(StringListDescriptors stringListDescriptors, bool isNew)
        {
            // The tracker holds the items added and updated since the last save, as separate
            // lists.
            var tracker = stringListDescriptors.Tracker.GetCollectionTracker(stringListDescriptors);
            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                // Added items are written before updated items. Both passes use the same upsert
                // statement and share one command object.
                var status = ProcessItems(command, tracker.AddedItems, stringListDescriptors, Operation.Insert) == Status.Success;
                if (status)
                {
                    // Updates by saving.
                    ProcessItems(command, tracker.UpdatedItems, stringListDescriptors, Operation.Update);
                }
            }
        }

        /// <summary>
        ///  Update only the isDefaultRankFlag
        /// </summary>
        /// <param name="isDefaultRank"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Status UpdateIsDefautRank(bool isDefaultRank, int id)
        {
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                // The flag goes through FormatParam, while the integer id goes straight into the
                // text. Only the default_rank column changes.
                command.CommandText = $"UPDATE {c_tableName} SET default_rank = " + queryBuilder.FormatParam(isDefaultRank) + $" WHERE id = {id}";
                command.ExecuteNonQuery();;
                return Status.Success;
            }

        }

        #region Implementation
        /// <summary>
        /// Builds one descriptor from the current reader row, using the column set chosen by
        /// m_forModifiedOnOnly.
        /// </summary>
        private Status ProcessRecord(System.Data.IDataRecord record, StringListDescriptors stringListDescriptors)
        {
            Status status = Status.Success;
            if (m_forModifiedOnOnly)
            {
                var typeName = record["type"] as string;
                var modifiedOn = record["modified_on"].CastTo<Nullable<DateTime>>();
                stringListDescriptors.Add(new StringListDescriptor(typeName, modifiedOn));
            }
            else
            {
                int id = (int)record["id"];
                string typeName = record["type"] as string;
                int nameStringId = (int)record["name"];
                bool isSystemOnly = (bool)record["is_system_only"];
                bool hasSubStringList = (bool)record["has_sub_string_list"];
                bool defaultRank = true;
                // The default_rank column is read only when list schema 1.10 exists. On older
                // schemas every descriptor gets true.
                if (m_storage.IsSchemaCreated("list", "1.10"))
                {
                    defaultRank = (bool)record["default_rank"];
                }

                var modifiedOn = record["modified_on"].CastTo<Nullable<DateTime>>();

                // For example, a row with name 12 becomes a descriptor only if string 12 was found
                // among the system names loaded in DoLoad.
                LocalizableString displayName = m_stringListNames.GetLocalizableString(nameStringId);
                if (displayName != null)
                {
                    stringListDescriptors.Add(new StringListDescriptor(id, typeName, displayName, isSystemOnly, hasSubStringList, defaultRank) { ModifiedOn = modifiedOn });
                }
                else
                {
                    status = Status.NotFound;
                }
            }

            return status;
        }

        /// <summary>
        /// Returns Success whatever each save does. Any exception from ExecuteNonQuery propagates
        /// out of the using block.
        /// </summary>
        private Status ProcessItems(DbCommand command, System.Collections.Generic.List<object> items, StringListDescriptors stringListDescriptors, Operation operation)
        {
            Status status = Status.Success;
            using (var scope = LoggerHelper.CreateMethodLogger(Log, "ProcessItems"))
            {
                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        // If an item is not a StringListDescriptor, the cast gives null, and
                        // BuildSaveQuery then dereferences it.
                        StringListDescriptor descriptor = item as StringListDescriptor;
                        SaveItem(command, descriptor);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Replaces the shared command's CommandText for each item and runs it at once.
        /// </summary>
        private void SaveItem(DbCommand command, StringListDescriptor stringListDesc)
        {
            using (var scope = LoggerHelper.CreateMethodLogger(Log, "AddItem"))
            {
                var queryBuilder = BuildSaveQuery(stringListDesc);
                command.CommandText = queryBuilder.CommandText;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds the whole save statement in order. First comes the system sequence, then the user
        /// sequence unless the list is system-only. Last comes an update keyed on type that RETURNs
        /// the rows it changed. The INSERT runs only when that update matched nothing. For a new
        /// type "colors" that is not system-only, both sequences are created and one row is
        /// inserted. The insert sets type, name and is_system_only but not default_rank.
        /// </summary>
        QueryBuilder BuildSaveQuery(StringListDescriptor stringListDesc)
        {
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
            queryBuilder += BuildCreateSequence(stringListDesc.TypeName, true);
            if (!stringListDesc.IsSystemOnly)
            {
                queryBuilder += BuildCreateSequence(stringListDesc.TypeName, false);
            }

            queryBuilder += "WITH upsert AS (";
            queryBuilder += "               UPDATE " + c_tableName;
            queryBuilder += "               SET type=" + queryBuilder.FormatParam(stringListDesc.TypeName);
            queryBuilder += "                   ,name=" + stringListDesc.DisplayName.Id;
            queryBuilder += "                   ,default_rank=" + queryBuilder.FormatParam(stringListDesc.IsDefaultRank);
            queryBuilder += "                   ,is_system_only=" + queryBuilder.FormatParam(stringListDesc.IsSystemOnly);
            queryBuilder += $"               WHERE type=" + queryBuilder.FormatParam(stringListDesc.TypeName);
            queryBuilder += "               RETURNING *)";
            queryBuilder += $"INSERT INTO " + c_tableName;
            queryBuilder += "            (type,name,is_system_only)";
            queryBuilder += "SELECT " + queryBuilder.FormatParam(stringListDesc.TypeName);
            queryBuilder += $"       ," + stringListDesc.DisplayName.Id;
            queryBuilder += "       ," + queryBuilder.FormatParam(stringListDesc.IsSystemOnly);
            queryBuilder += "WHERE NOT EXISTS (SELECT * FROM upsert)";
            return queryBuilder;
        }

        /// <summary>
        /// Returns the CREATE SEQUENCE text for one type and kind, so the caller can append it to a
        /// larger statement.
        /// </summary>
        private string BuildCreateSequence(string typeName, bool isSystem)
        {
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();

            int sequenceStart = 0;
            string sequenceName = string.Empty;
            if (isSystem)
            {
                // With a start and increment of -1, system ids run -1, -2, -3 and so on toward the
                // int minimum. User ids run 1, 2, 3 and so on toward the int maximum, which keeps
                // the two ranges apart.
                sequenceStart = -1;
                sequenceName = $"list.{typeName}_system_string_id";
            }
            else
            {
                sequenceStart = 1;
                sequenceName = $"list.{typeName}_user_string_id";
            }
            // IF NOT EXISTS lets this run on every save of the item, new or updated, without
            // failing when the sequence already exists.
            queryBuilder += $"CREATE SEQUENCE IF NOT EXISTS {sequenceName}";
            queryBuilder += $"   START WITH {sequenceStart}";
            queryBuilder += $"   INCREMENT BY {sequenceStart}";
            if (isSystem)
            {
                queryBuilder += $"   MINVALUE -2147483648";
                queryBuilder += $"   NO MAXVALUE";
            }
            else
            {
                queryBuilder += $"   NO MINVALUE";
                queryBuilder += $"   MAXVALUE 2147483647";
            }
            // CACHE 1 makes the server allocate sequence values one at a time.
            queryBuilder += "CACHE 1";
            return queryBuilder.CommandText;
        }

        Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger name passed here differs from this class's namespace.
                    m_logger = Logger.GetLogger("JC.Core.DataAccess.DAStringListDescriptors"); 
                }
                return m_logger;
            }
        }

        #endregion
    }
}
