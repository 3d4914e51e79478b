/*
 * Reads, writes and soft-deletes the strings of a LocalizableStringList, kept in one table for
 * system strings and one for user strings, where each row holds one language's value for a string
 * id. Loading reads the tables picked by the stored load option, and rows that share an id are
 * merged into one LocalizableString. Saving takes the list's change tracker and applies its
 * deleted, added and updated items in that order, all through one reused command. A new string
 * takes its id from a per-type sequence on its first inserted language, and every later language
 * is written by an upsert keyed on that id. A deleted row is only flagged, and the load query
 * skips flagged rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Exception = System.Exception;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Encapsulates LocalizableStringList data access services.
    /// </summary>
    internal class DALocalizableStringList : DAStringListBase<LocalizableStringList>
    {
        #region -- Constants --
        /// <summary>
        /// Write queries pick the table from the string's IsSystem flag. The load query picks it
        /// from the table being scanned.
        /// </summary>
        private const string c_systemStringTableName = "list.system_string_table";
        private const string c_userStringTableName = "list.user_string_table";
        #endregion


        #region -- Attributes  --
        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        private Logger m_logger = null;
        /// <summary>
        /// Read by DoLoad, which tests the SystemOnly and UserOnly bits separately. The value stays
        /// set after Load(stringList, loadOption), so a later load that does not pass an option
        /// reuses the last one.
        /// </summary>
        private LocalizableStringList.LoadOption m_loadOption;
        #endregion


        #region  --  Methods  --
        #region - constructor -
        /// <summary>
        /// Create an instance of DALocalizableStringList.
        /// </summary>
        /// <param name="storage">Specifies the storage.</param>
        public DALocalizableStringList(DbStorage storage)
            : base(storage)
        {
            // Default used when no option has been passed through Load(stringList, loadOption).
            m_loadOption = LocalizableStringList.LoadOption.Both;
        }
        #endregion


        #region   access methods
        /// <summary>
        /// Load the string list.
        /// </summary>
        /// <param name="stringList">The string list to be loaded.</param>
        /// <param name="loadOption">The load method.</param>
        /// <returns>A status.</returns>
        public Status Load(LocalizableStringList stringList, LocalizableStringList.LoadOption loadOption)
        {
            // Stored in the field rather than passed on, because DoLoad is reached through the
            // inherited Load and reads the option from m_loadOption.
            m_loadOption = loadOption;
            return Load(stringList);
        }
        /// <summary>
        /// Load a localizable string list.
        /// </summary>
        /// <param name="stringList">LocalizableStringList to be loaded.</param>
        internal override void DoLoad(LocalizableStringList stringList)
        {
            // One command serves both table reads, and ReadStringTable replaces its text each
            // time.
            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // load system entries
                if (((int)m_loadOption & (int)LocalizableStringList.LoadOption.SystemOnly) != 0)
                {
                    // The system table is read first. When the user table is read afterwards, a
                    // row whose id already exists in the list updates that string instead of
                    // adding a second one.
                    ReadStringTable(stringList, command, true);
                }
                // load user entries
                if (((int)m_loadOption & (int)LocalizableStringList.LoadOption.UserOnly) != 0)
                {
                    ReadStringTable(stringList, command, false);
                }
            }
        }
        /// <summary>
        /// Save a localizable string list.
        /// </summary>
        /// <param name="stringList">The localizable string list.</param>
        /// <param name="isNew">Indicates if the entry should be considered new.</param>
        internal override void DoSave(LocalizableStringList stringList, bool isNew)
        {
            Status status = Status.Success;
            // The tracker lists the items deleted, added and updated since the list was last
            // reset.
            CollectionTracker tracker = stringList.Tracker.GetCollectionTracker(stringList);
            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // Deletes run first, then inserts, then updates, and each step runs only if the
                // one before returned Success. Any exception thrown inside a step stops the rest
                // of the save.
                status = ProcessItems(command, tracker.DeletedItems, stringList, Operation.Delete);
                if (status == Status.Success)
                {
                    status = ProcessItems(command, tracker.AddedItems, stringList, Operation.Insert);
                }
                if (status == Status.Success)
                {
                    status = ProcessItems(command, tracker.UpdatedItems, stringList, Operation.Update);
                }
            }
        }
        /// <summary>
        /// Delete a string list.
        /// </summary>
        /// <param name="stringList">The string list to be deleted.</param>
        internal override void DoDelete(LocalizableStringList stringList)
        {
            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // Flags every string currently in the list as deleted. A string whose Id is 0 has
                // no row, so DeleteStringItem only logs a warning for it.
                foreach (LocalizableString localizableString in stringList)
                {
                    DeleteStringItem(command, localizableString, stringList);
                }
            }
        }
        #endregion


        #region    helpers methods
        /// <summary>
        /// Reads a string table.
        /// </summary>
        /// <param name="stringList">The string list to load.</param>
        /// <param name="command">The database command object.</param>
        /// <param name="isSystem">Indicates if the scan is done on the system or user table.</param>
        private void ReadStringTable(LocalizableStringList stringList, DbCommand command, bool isSystem)
        {
            // build query
            QueryBuilder queryBuilder = BuildLoadQuery(stringList, isSystem);

            // Overwrites whatever text the shared command held from an earlier query.
            command.CommandText = queryBuilder.CommandText;
            // execute
            using (DbDataReader reader = command.ExecuteReader())
            {
                // Each row holds one language of one string, so a single string can arrive over
                // several rows.
                if (reader.HasRows)
                    while (reader.Read())
                    {
                        // load entries
                        ProcessRecord(reader, stringList, isSystem);
                    }
            }
        }
        /// <summary>
        /// Process a record.
        /// </summary>
        /// <param name="record">DataReader record.</param>
        /// <param name="stringList">Localized string list in which to load the record.</param>
        /// <param name="isSystem">Indicates if the scan is done on the system or user table.</param>
        private void ProcessRecord(IDataRecord record, LocalizableStringList stringList, bool isSystem)
        {
            // Finds a string already in the list by the row's id. It is non-null when an earlier
            // row, such as another language of the same id or the same id from the system table,
            // has already created it.
            LocalizableString localizableString = stringList.GetLocalizableString((int)record["string_id"], false, false);

            if (localizableString != null)
            {
                // The indexer stores this row's language value, so other languages already loaded
                // for the string are kept.
                localizableString[(string)record["language"]] = record["value"].CastTo<string>();
                // The rank column is read only when BuildLoadQuery selected it, and both use the
                // same schema check on "list" at "1.10".
                if (m_storage.IsSchemaCreated("list", "1.10"))
                {
                    localizableString.Rank = record["rank"].CastTo<int>();
                }
                // Clears the change tracking so that values from the database are not saved back
                // as edits.
                localizableString.ResetTracker();
            }
            else
            {
                // create new string
                localizableString = new LocalizableString(record.GetInt32(0), stringList.Context.IsReadOnly);
                // read string values
                localizableString[(string)record["language"]] = record["value"].CastTo<string>();
                // Uses the same schema check as BuildLoadQuery, so rank is read only when that
                // query selected it.
                if (m_storage.IsSchemaCreated("list", "1.10"))
                {
                    localizableString.Rank = record["rank"].CastTo<int>();
                }
                // Only the system-table query selects system_id, and -1 is passed as the fallback
                // to CastTo.
                if (isSystem)
                {
                    // read string system id
                    localizableString.SystemId = record["system_id"].CastTo<int>(-1);
                }
                localizableString.ResetTracker();
                // The id came from column 0, which BuildLoadQuery always makes string_id. Later
                // rows with this id take the first branch above instead of adding again.
                stringList.Add(localizableString);
            }
        }
        /// <summary>
        /// Process the given items.
        /// </summary>
        /// <param name="command">The database command to use.</param>
        /// <param name="items">The list of items.</param>
        /// <param name="stringList">The parent list.</param>
        /// <param name="operation">The operation to perform.</param>
        /// <returns>A status.</returns>
        private Status ProcessItems(DbCommand command, List<object> items, LocalizableStringList stringList, Operation operation)
        {
            Status status = Status.Success;
            // The method logger is disposed when the loop ends, even if an item throws.
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "ProcessItems"))
            {
                if (items.Count > 0)
                {
                    foreach (object item in items)
                    {
                        switch (operation)
                        {
                            case Operation.Delete:
                                // Deleted items arrive as the LocalizableString objects
                                // themselves.
                                LocalizableString localizableString = (item as LocalizableString);
                                DeleteStringItem(command, localizableString, stringList);
                                break;
                            case Operation.Insert:
                                LocalizableString localizableStringInserted = (item as LocalizableString);
                                // Adding a user string to a list whose descriptor is system-only
                                // throws at that item. Items processed before it have already been
                                // written.
                                if (!localizableStringInserted.IsSystem && stringList.Descriptor.IsSystemOnly)
                                {
                                    throw new Exception("Try to add user string in a system only string list.");
                                }
                                else
                                    AddStringItem(command, localizableStringInserted, stringList);
                                break;
                            case Operation.Update:
                                // Updated items arrive as Change records, and the string's current
                                // state is taken from New.
                                LocalizableString localizableStringUpdated = ((item as Change).New as LocalizableString);
                                UpdateStringItem(command, localizableStringUpdated, stringList);
                                break;
                        }
                    }
                }
            }
            // Nothing in this method changes status, so any failure reaches the caller as an
            // exception.
            return status;
        }
        /// <summary>
        /// Delete a localizable string.
        /// </summary>
        /// <param name="command">The command to use.</param>
        /// <param name="localizableString">The localizable string to delete.</param>
        /// <param name="stringList">Specifies the string list on which the localizable string lives.</param>
        private void DeleteStringItem(DbCommand command, LocalizableString localizableString, LocalizableStringList stringList) 
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "DeleteStringItem"))
            {
                // An Id of 0 means the string has never been stored, so there is no row to flag.
                if (localizableString.Id != 0)
                {
                    // custom query
                    QueryBuilder queryBuilder = BuildDeleteQuery(localizableString, stringList);
                   
                    command.CommandText = queryBuilder.CommandText;
                    // This is an UPDATE that flags every language row of the id and removes none.
                    command.ExecuteNonQuery();
                }
                else
                    ml.Warn("Try to delete an undefined string entry from the string_table.");
            }
        }
        /// <summary>
        /// Save the information of a localizable string.
        /// </summary>
        /// <param name="command">The command to use.</param>
        /// <param name="localizableString">The localizable string to save.</param>
        /// <param name="stringList">Specifies the string list on which the localizable string lives.</param>
        private void AddStringItem(DbCommand command, LocalizableString localizableString, LocalizableStringList stringList) 
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "AddStringItem"))
            {
                // Each language is written as its own row.
                foreach (KeyValuePair<string, string> value in localizableString.Values)
                {
                    // Only the first language of a new string goes through this branch. Example: a
                    // new string with "en" and "fr" inserts "en" and gets back, say, id 42; "fr"
                    // then sees Id 42 and is upserted with string_id 42. Which language goes first
                    // depends on how Values enumerates.
                    if (localizableString.Id == 0)
                    {
                        // custom query
                        QueryBuilder queryBuilder = BuildCreateQuery(localizableString, stringList, value.Key);
                        // Makes the INSERT return the id the sequence assigned, so ExecuteScalar
                        // can read it.
                        queryBuilder.Append("RETURNING string_id");

                        command.CommandText = queryBuilder.CommandText;
                        // Stored at once so the following languages and later saves use this id.
                        localizableString.Id = ((int)command.ExecuteScalar());
                    }
                    else
                    {
                        // custom query
                        QueryBuilder queryBuilder = BuildSaveQuery(localizableString, stringList, value.Key);

                        command.CommandText = queryBuilder.CommandText;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Update the information of a localizable string.
        /// </summary>
        /// <param name="command">The command to use.</param>
        /// <param name="localizableString">The localizable string to update.</param>
        /// <param name="stringList">Specifies the string list on which the localizable string lives.</param>
        private void UpdateStringItem(DbCommand command, LocalizableString localizableString, LocalizableStringList stringList) 
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "UpdateStringItem"))
            {
                // Every language of the string is written, whether or not its value changed.
                foreach (KeyValuePair<string, string> value in localizableString.Values)
                {
                    // custom query
                    QueryBuilder queryBuilder = BuildSaveQuery(localizableString, stringList, value.Key);

                    command.CommandText = queryBuilder.CommandText;
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Compute PostgreSQL sequence name.
        /// </summary>
        /// <param name="type">Specifies the type name.</param>
        /// <param name="isSystem">Indicates if it is a system string sequence.</param>
        /// <returns>The sequence name.</returns>
        private string ComputeSequenceName(string type, bool isSystem)
        {
            // Returns SQL text, not a name, and BuildCreateQuery places it unquoted in VALUES.
            // Example: type "color" with isSystem true gives
            // nextval('list.color_system_string_id').
            return string.Format("nextval('list.{0}_{1}_string_id')", type, isSystem ? "system" : "user");
        }
        /// <summary>
        /// Build the query to load the string list.
        /// </summary>
        /// <param name="stringList">String list to be loaded.</param>
        /// <param name="isSystem">Indicates if it is a system string list.</param>
        /// <returns>The query.</returns>
        private QueryBuilder BuildLoadQuery(LocalizableStringList stringList, bool isSystem)
        {
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
            // string_id must stay the first column, because ProcessRecord reads column 0 as the id
            // for new strings.
            queryBuilder.Append("SELECT string_id,");
            if (isSystem)
            {
                queryBuilder.Append("   system_id,");
            }
            // The cast lets ProcessRecord read the language column as a string.
            queryBuilder.Append("       language::TEXT,");
            queryBuilder.Append("       value");
            // The rank column is added only when the storage reports list schema 1.10.
            if (m_storage.IsSchemaCreated("list", "1.10"))
            {
                queryBuilder.Append("       ,rank");
            }
            // The table name is placed directly into the text, while the type below goes through
            // FormatParam.
            queryBuilder.Append("FROM {0}", isSystem ? c_systemStringTableName : c_userStringTableName);
            // Rows flagged as deleted are never loaded.
            queryBuilder.Append("WHERE  type = {0} AND deleted = FALSE", queryBuilder.FormatParam(stringList.Descriptor.TypeName));
            if (isSystem)
            {
                // The sort order sets the order in which new strings are added to the list: system
                // strings by descending id, user strings by ascending id.
                queryBuilder.Append("ORDER BY string_id DESC");
            }
            else
            {
                queryBuilder.Append("ORDER BY string_id ASC");
            }
            return queryBuilder;
        }
        /// <summary>
        /// Build the query to delete a string item.
        /// </summary>
        /// <param name="localizableString">A localizable string.</param>
        /// <param name="stringList">A string list.</param>
        /// <returns>The query.</returns>
        private QueryBuilder BuildDeleteQuery(LocalizableString localizableString, LocalizableStringList stringList)
        {
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
            // There is no language filter, so every language row of this id in the chosen table is
            // flagged.
            queryBuilder.Append("UPDATE {0}", localizableString.IsSystem ? c_systemStringTableName : c_userStringTableName);
            queryBuilder.Append("SET    deleted = TRUE");
            queryBuilder.Append("WHERE  type = {0}", queryBuilder.FormatParam(stringList.Descriptor.TypeName));
            queryBuilder.Append("       AND string_id = {0}", localizableString.Id);
            return queryBuilder;
        }
        /// <summary>
        /// Build the query to save a string item.
        /// </summary>
        /// <param name="localizableString">A localizable string.</param>
        /// <param name="stringList">A string list.</param>
        /// <param name="language">Specifies the language to save.</param>
        /// <returns>The query.</returns>
        private QueryBuilder BuildSaveQuery(LocalizableString localizableString, LocalizableStringList stringList, string language)
        {            
            // The upsert is built as a data-modifying CTE. The UPDATE changes the row for this
            // type, id and language and returns it, and the INSERT below runs only when the UPDATE
            // matched no row.
            string tableName = localizableString.IsSystem ? c_systemStringTableName : c_userStringTableName;
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
            // upsert query
            queryBuilder += @"WITH upsert AS (";
            queryBuilder += @"               UPDATE " + tableName;
            queryBuilder += @"               SET    value = " + queryBuilder.FormatParam(localizableString[language]) + ",";
            queryBuilder += @"               rank = " + queryBuilder.FormatParam(localizableString.Rank);
            queryBuilder += @"               WHERE  type = " + queryBuilder.FormatParam(stringList.Descriptor.TypeName);
            // The id is written as an unquoted integer, so it must already be set; AddStringItem
            // calls this only when Id is not 0.
            queryBuilder += @"                  AND string_id = " + localizableString.Id;
            queryBuilder += @"                  AND language = " + queryBuilder.FormatParam(language);
            queryBuilder += @"               RETURNING *)";
            // Runs only when upsert is empty, meaning this language has no row yet for the id.
            queryBuilder += @"INSERT INTO " + tableName;
            if (localizableString.IsSystem)
            {
                queryBuilder += @"           (type, string_id, system_id, value, language)";
            }
            else
            {
                queryBuilder += @"           (type, string_id, value, language)";
            }
            queryBuilder += @"SELECT " + queryBuilder.FormatParam(stringList.Descriptor.TypeName);
            queryBuilder += @"       ," + localizableString.Id;
            if (localizableString.IsSystem)
            {
                // Included only for system strings, matching the column list built above.
                queryBuilder += @"       ," + localizableString.SystemId;
            }
            queryBuilder += @"       ," + queryBuilder.FormatParam(localizableString[language]);
            queryBuilder += @"       ," + queryBuilder.FormatParam(language) + "::TEXT";
            queryBuilder += @"WHERE NOT EXISTS (SELECT * FROM upsert)";
            return queryBuilder;
        }
        /// <summary>
        /// Build the query to create a string item.
        /// </summary>
        /// <param name="localizableString">A localizable string.</param>
        /// <param name="stringList">A string list.</param>
        /// <param name="language">Specifies the language to save.</param>
        /// <returns>The query.</returns>
        private QueryBuilder BuildCreateQuery(LocalizableString localizableString, LocalizableStringList stringList, string language)
        {
            QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
            // Builds a plain INSERT whose columns include rank and, for system strings only,
            // system_id.
            queryBuilder.Append("INSERT INTO {0}", localizableString.IsSystem ? c_systemStringTableName : c_userStringTableName);
            queryBuilder.Append("       (type,");
            queryBuilder.Append("       string_id,");
            if (localizableString.IsSystem)
            {
                queryBuilder.Append("       system_id,");
            }
            queryBuilder.Append("       value,");
            queryBuilder.Append("       rank,");
            queryBuilder.Append("       language)");
            queryBuilder.Append("VALUES ({0},", queryBuilder.FormatParam(stringList.Descriptor.TypeName));
            // With Id 0, the id comes from the type's sequence expression computed by
            // ComputeSequenceName, which is the case every time AddStringItem calls this.
            // Otherwise the existing id is written.
            queryBuilder.Append("       {0},", localizableString.Id == 0 ? ComputeSequenceName(stringList.Descriptor.TypeName, localizableString.IsSystem) : localizableString.Id.ToString());
            if (localizableString.IsSystem)
            {
                queryBuilder.Append("       {0},", localizableString.SystemId);
            }
            queryBuilder.Append("       {0},", queryBuilder.FormatParam(localizableString[language]));
            // Rank and value go through FormatParam, while the id and system_id above are written
            // as literals.
            queryBuilder.Append("       {0},", queryBuilder.FormatParam(localizableString.Rank));
            queryBuilder.Append("       {0})", queryBuilder.FormatParam(language));
            return queryBuilder;
        }
        #endregion
        #endregion


        #region -- Properties  --
        /// <summary>
        /// Gets Logger for this class.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // Looked up once, then cached in m_logger.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALocalizableStringList");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
