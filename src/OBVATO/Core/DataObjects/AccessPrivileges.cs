/*
 * Loads lists of access privileges on functions, sequences or tables, one list per object, and
 * defines the three record types those lists hold. The collection picks its data-access worker
 * from the element type's name. It opens a storage reference from its context around the load and
 * hands itself to that worker to be filled. Each record type also builds its own matching worker
 * over its context's storage. When no context is given, the collection uses the current context of
 * the Contexts singleton.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A list of privilege records of one kind, T, filled in place by Load. The worker and logger
    /// are created lazily on first use and then reused.
    /// </summary>
    public class AccessPrivilegesCollection<T> : List<T> where T : AccessPrivileges
    {
        #region Members
        Logger m_logger;
        DAAccessPrivileges m_dataAccessInstance;
        Context m_context;
        #endregion

        #region Constructors
        public AccessPrivilegesCollection(Context context = null) : base()
        {
            // The fallback is read once, here, so the collection keeps the context that was
            // current at construction rather than looking it up at each Load.
            m_context = context == null ? Singleton<Contexts>.Instance.CurrentContext : context;
        }
        #endregion

        /// <summary>
        /// Returns DoLoad's Status on success. On any exception it logs the message and returns
        /// whatever Close(e) yields, so callers get a Status instead of an exception. schemaName
        /// defaults to C.publicSchema.
        /// </summary>
        public Status Load(string objectName, string schemaName = C.publicSchema)
        {
            var result = Status.UnknownError;

            using (var methodLogger = LoggerHelper.CreateMethodLogger(Log, nameof(Load)))
            {
                // A new storage reference is taken for this call and opened before loading. It is
                // closed on both the success path and the exception path.
                var dbStorageRef = m_context.Storage.NewReference();
                try
                {
                    dbStorageRef.Open(true);

                    // The opened storage is passed along, but the rows are fetched through the
                    // worker that was built over m_context.Storage.
                    result = DoLoad(dbStorageRef.Storage, objectName, schemaName);

                    dbStorageRef.Close();
                }
                catch (Exception e)
                {
                    methodLogger.Error("an exception occurred when trying to create or update the schema. {0}", e.Message);
                    result = dbStorageRef.Close(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Hands this list to the worker, which fills it with T records for the named object in the
        /// given schema, and returns the worker's Status.
        /// </summary>
        internal Status DoLoad(DbStorage storage, string objectName, string schemaName = C.publicSchema)
        {
            return DataAccessInstance.GetAccessPrivilegesList<T>(this, objectName, schemaName);
        }

        #region Properties
        private DAAccessPrivileges DataAccessInstance
        {
            // Built on first access by GetDataAccessInstance. A null result is not kept, so the
            // next access calls the factory again.
            get { return m_dataAccessInstance ?? (m_dataAccessInstance = GetDataAccessInstance()); }
        }

        /// <summary>
        /// Chooses the worker by the simple name of T, so only these three exact class names match,
        /// not subclasses of them; any other T gives null. Example: T = TableAccessPrivileges gives
        /// the name "TableAccessPrivileges", which builds a DATableAccessPrivileges over
        /// m_context.Storage.
        /// </summary>
        DAAccessPrivileges GetDataAccessInstance()
        {
            DAAccessPrivileges result = null;

            switch(typeof(T).Name)
            {
                case "FunctionAccessPrivileges":
                    result = new DAFunctionAccessPrivileges(m_context.Storage);
                    break;
                case "SequenceAccessPrivileges":
                    result = new DASequenceAccessPrivileges(m_context.Storage);
                    break;
                case "TableAccessPrivileges":
                    result = new DATableAccessPrivileges(m_context.Storage);
                    break;
            }

            return result;
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AccessPrivileges")); }
        }
        #endregion
    }

    /// <summary>
    /// Privileges that one user holds on a single function in a schema. The user name and context
    /// go to the AccessPrivileges base.
    /// </summary>
    public class FunctionAccessPrivileges : AccessPrivileges
    {
        #region Members
        Logger m_logger;
        #endregion

        #region Constructors
        public FunctionAccessPrivileges(string userName, string functionName, string schemaName
                                      , FunctionPrivileges privileges, Context context = null) : base(userName, context)
        {
            FunctionName = functionName;
            SchemaName = schemaName;
            Privileges = privileges;
        }
        #endregion

        #region Properties
        public string FunctionName { get; set; }
        public string SchemaName { get; set; }
        public FunctionPrivileges Privileges { get; set; }

        /// <summary>
        /// Gives this record a function-privileges worker over its own context's storage, created
        /// fresh at each call.
        /// </summary>
        internal override DAAccessPrivileges GetDataAccessInstance()
        {
            return new DAFunctionAccessPrivileges(Context.Storage);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects." + C.FunctionAccessPrivileges)); }
        }
        #endregion
    }

    /// <summary>
    /// Privileges that one user holds on a single sequence in a schema. The user name and context
    /// go to the base.
    /// </summary>
    public class SequenceAccessPrivileges : AccessPrivileges
    {
        #region Members
        Logger m_logger;
        #endregion

        #region Constructors
        public SequenceAccessPrivileges(string userName, string sequenceName, string schemaName
                                      , SequencePrivileges privileges, Context context = null) : base(userName, context)
        {
            SequenceName = sequenceName;
            SchemaName = schemaName;
            Privileges = privileges;
        }
        #endregion

        #region Properties
        public string SequenceName { get; set; }
        public string SchemaName { get; set; }
        public SequencePrivileges Privileges { get; set; }

        /// <summary>
        /// A new sequence-privileges worker over this record's context storage, built at each call.
        /// </summary>
        internal override DAAccessPrivileges GetDataAccessInstance()
        {
            return new DASequenceAccessPrivileges(Context.Storage);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects." + C.SequenceAccessPrivileges)); }
        }
        #endregion
    }

    /// <summary>
    /// Privileges that one user holds on a single table in a schema. The user name and context go
    /// to the base.
    /// </summary>
    public class TableAccessPrivileges : AccessPrivileges
    {
        #region Members
        Logger m_logger;
        #endregion

        #region Constructors
        public TableAccessPrivileges(string userName, string tableName, string schemaName, TablePrivileges privileges, Context context = null) : base(userName, context)
        {
            TableName = tableName;
            SchemaName = schemaName;
            Privileges = privileges;
        }
        #endregion

        #region Properties
        public string TableName { get; set; }
        public string SchemaName { get; set; }
        public TablePrivileges Privileges { get; set; }

        /// <summary>
        /// A new table-privileges worker over this record's context storage, built at each call.
        /// </summary>
        internal override DAAccessPrivileges GetDataAccessInstance()
        {
            return new DATableAccessPrivileges(Context.Storage);
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects." + C.TableAccessPrivileges)); }
        }
        #endregion
    }
}
