using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using System.Data.Common;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DALocalizableString
    {    
        const string c_systemStringTableName = "list.system_string_table";
        const string c_userStringTableName = "list.user_string_table";

        public DALocalizableString(Storage.DbStorage storage)
        {
            m_storage = storage;
        }
        /// <summary>
        /// Returns InvalidArguments for a null string and Success when every language row is
        /// written. On an exception it returns whatever status Close reports.
        /// </summary>
        public virtual Status Save(LocalizableString localizableString, string typeName)
        {
            var status = Status.Success;
            using (var methodLogger = LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                if (localizableString == null)
                {
                    methodLogger.Error("localizableString is not defined!");
                    return (Status.InvalidArguments);
                }

                // Create a reference to use the storage
                var reference = m_storage.NewReference();
                try
                {
                    // The whole save runs in one transaction on this reference, so a failure on
                    // any language rolls back every row.
                    reference.Open(false);     // No connection pooling
                    reference.BeginTransaction();
                    DoSave(localizableString, typeName);
                    reference.EndTransaction(Status.Success);
                    reference.Close();
                }
                catch (Exception ex)
                {
                    methodLogger.Error("an exception occurred when trying to Save Data. {0}", ex.Message);
                    // Close(ex) ends the failed transaction and produces the status that is
                    // returned.
                    status = reference.Close(ex);  // This will log all nested exceptions
                }
            }
            return (status);
        }

        private void DoSave(LocalizableString localizableString, string typeName)
        {
            // One command is reused for all statements. Only its text changes for each language.
            using (var cmd = m_storage.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                UpdateStringItem(cmd, localizableString, typeName);
            }
        }

        private void UpdateStringItem(DbCommand command, LocalizableString localizableString, string typeName)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "UpdateStringItem"))
            {
                // Each language gets its own row in the string table.
                foreach (var language in localizableString.Values)
                {
                    var q = BuildSaveQuery(localizableString, language.Key, typeName, localizableString.Rank);
                    command.CommandText = q.CommandText;
                    // If the update (i.e. Save) doesn't produce any result, do an insert (i.e. Create)
                    if (command.ExecuteNonQuery() == 0)
                    {
                        q = BuildCreateQuery(localizableString, language.Key, typeName);   // saving multiple times is ok
                        command.CommandText = q.CommandText;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        // We save multiple enumerated string items to the database as one "item"
        // every time an item is saved.  The external code writer sets the string id to
        // be some value.   Since we don't know how many such values exist at any given
        // time simply rebuild the entire item each time and spit it back out to the
        // string tables.
        
        private QueryBuilder BuildSaveQuery(LocalizableString localizableString, string language, string typeName, int rank)
        {
            // IsSystem chooses the table, and the insert must use the same choice so both
            // statements reach the same rows.
            var dbTable = localizableString.IsSystem ? c_systemStringTableName : c_userStringTableName;
            var q = m_storage.CreateQueryBuilder();
            
            q += "UPDATE " + dbTable;
            q += "SET    value = " + q.FormatParam(localizableString[language], false) + ", rank = " + q.FormatParam(rank, false);
            q += "WHERE  type = " + q.FormatParam(typeName, false);
            // Id is appended directly rather than as a parameter.
            q += "   AND string_id = " + localizableString.Id.ToString();
            q += "   AND language = " + q.FormatParam(language, false);

            return q;
        }

        // In the create we need to specify the system id if it's a system string
        // There is no way to create/update conditionally in a single statement, nor is there
        // a cross-platform statement we can do in SQL so we simply build different statements for
        // updating and inserting, and try the update first.  If we are trying to update N rows
        // and we can't update any rows then we do the insert instead.
        private QueryBuilder BuildCreateQuery(LocalizableString localizableString, string language, string typeName)
        {
            var dbTable = localizableString.IsSystem ? c_systemStringTableName : c_userStringTableName;
            var q = m_storage.CreateQueryBuilder();
            q += "INSERT INTO " + dbTable;
            q += "(value, rank, type, string_id, language";

            // System strings carry an extra system_id column. The column list here and the value
            // list below must stay in the same order.
            if (localizableString.IsSystem)
                q += ", system_id";

            q += ")";
            q += "VALUES";
            q += "( " + q.FormatParam(localizableString[language], false);
            q += ", " + q.FormatParam(localizableString.Rank, false);
            q += ", " + q.FormatParam(typeName, false);
            q += ", " + localizableString.Id.ToString();
            q += ", " + q.FormatParam(language, false);

            if (localizableString.IsSystem)
                q += ", " + q.FormatParam(localizableString.SystemId, false);

            q += ")";
            return q;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("JC.Core.DataAccess.DALocalizableString");
                return m_logger;
            }
        }

        private Logger m_logger;
        private Storage.DbStorage m_storage;
    }
}
