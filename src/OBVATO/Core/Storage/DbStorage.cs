using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Configuration;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Serialization;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Exceptions;
using OBVATO.Core.Types;
using System.Threading;
using System.Linq;
using System.Collections;
using System.Collections.Concurrent;
using Npgsql;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Look in the database
    ///
    /// </summary>
    public abstract class DbStorage
    {
        public delegate Status MethodInTransaction ();

        protected Dictionary<string, Version> m_CachedShemaVersion;
        private string m_connectionString = null;
        private KeyValueStore m_KeyValueStore;

        protected DatabaseDescriptor m_databaseDescriptor = null;
        protected ConnectionDescriptor m_connectionDescriptor = null;

        private User m_user = null;

        private DbStorageMapper m_storageMapper = null;

        private string m_AsUser = null;

        /// <summary>
        /// should be used when storage is used by one thread  such us in client
        /// </summary>
        class CurrentInfo
        {
            public DbConnection m_Connection = null;
            public DbTransaction m_Transaction = null;
            public bool m_ReadOnly = false;

            List<List<Action>> m_OnCommitDelegates = new List<List<Action>>();
            private int m_level = 0;

            /// <summary>
            /// Actions are grouped by level. A new group is started only when the group for the
            /// current level does not exist yet, so every action added between two executions lands
            /// in the same group.
            /// </summary>
            public void AddOnCommit(Action onCommit)
            {
                if (m_OnCommitDelegates.Count == m_level)
                    m_OnCommitDelegates.Add(new List<Action>());

                m_OnCommitDelegates[m_level].Add(onCommit);
            }

            /// <summary>
            /// Runs every group from the current level to the end and raises the level before each
            /// group runs. If an action adds another action, the new one goes into a new group at
            /// the raised level and the loop runs it too. A throwing action stops the remaining
            /// ones, and the level stays raised past the group that threw.
            /// </summary>
            public void ExecuteOnCommit()
            {
                while (m_level < m_OnCommitDelegates.Count)
                {
                    m_level++;
                    foreach (Action act in m_OnCommitDelegates[m_level-1])
                    {
                        act();
                    }
                }
            }

            /// <summary>
            /// Called each time the transaction is set or cleared, so actions registered under one
            /// transaction never carry over to the next one.
            /// </summary>
            public void ClearOnCommit()
            {
                m_OnCommitDelegates.Clear();
                m_level = 0;
            }

            public bool NeedsToDisposeConnection { get; set; } = false;
        }
        /// <summary>
        /// Per-thread state keyed by managed thread id. An entry is added only when a connection is
        /// set and removed when it is cleared, so each thread sees its own connection, transaction
        /// and on-commit list.
        /// </summary>
        ConcurrentDictionary<int, CurrentInfo> m_CurrentInfo = new ConcurrentDictionary<int, CurrentInfo>();
        /// <summary>
        /// A thread with no entry gets a fresh, unregistered CurrentInfo. Writes to that instance
        /// are lost unless a later connection assignment registers it, so anything set before Open
        /// only lasts if Open succeeds.
        /// </summary>
        CurrentInfo GetCurrent()
        {
            CurrentInfo cur;
            if (!m_CurrentInfo.TryGetValue(Thread.CurrentThread.ManagedThreadId, out cur))
                cur = new CurrentInfo();

            return cur;
        }

        Logger m_logger;
        /// <summary>
        /// Created lazily on first use.
        /// </summary>
        Logger Log
        {
            get
            {
                if( m_logger == null )
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DbStorage");

                return m_logger;
            }
        }

        #region abstract methods

        public abstract DbCommand CreateCommand();

        public abstract Status GetStatus(Exception exception);

        public abstract string GetOwner();

        public abstract DbDataAdapter CreateDataAdpater(QueryBuilder query);

        public abstract DbConnection CreateDbConnection();

        public abstract QueryBuilder CreateQueryBuilder();

        public abstract Status DeleteDatabase(string databaseName);

        public abstract bool IsDatabaseExist(User user);

        public abstract bool IsDatabaseExist(string dataBaseName);

        public abstract Status CreateDatabase(string dbName, Dictionary<string, string> parameters = null);

        public abstract bool Backup(string backupFilename);

        public abstract bool Restore(string backupFilename);

        public abstract bool IsIdentifierValid(string identifier);

        public abstract bool IsUserExists(string userName);

        public abstract string GetVersion();

        public abstract IEnumerable<string> GetDatabaseNames();

        public abstract Status RenameDatabase(string oldName, string newName, int maxNumAttemps = 1);

        public abstract IEnumerable<string> GetCurrentSessions(string databaseName);

        public abstract long GetDBSize(string DatabaseName);

        public abstract Status SetLock(string lockName, bool wait = true);

        protected abstract string ToConnectionString();

        protected abstract DbConnection DoOpen();

        protected abstract QueryBuilder BuildIsTableExist(string tableName);

        protected abstract QueryBuilder BuildIsTablesExist(List<string> tablesName);

        protected abstract QueryBuilder BuildGrantToOwner(string owner, string name);

        protected abstract KeyValueStore CreateKeyValueStore();

        #endregion

        // PUBLIC CONSTRUCTORS
        public DbStorage()
        { }

        public DbStorage(DatabaseDescriptor dbDesc, ConnectionDescriptor connectionDescriptor)
        {
            m_databaseDescriptor = dbDesc;
            m_connectionDescriptor = connectionDescriptor;
        }

        public virtual DbStorage Clone()
        {
            // The runtime type must have a public constructor taking (DatabaseDescriptor,
            // ConnectionDescriptor), or the cast yields null and the next line throws.
            DbStorage newInstance = Activator.CreateInstance(this.GetType(), new object[] { this.m_databaseDescriptor, this.m_connectionDescriptor }) as DbStorage;

            // The mapper and user name are shared by reference. The schema-version cache is copied
            // so each clone can update its own. Per-thread connection state is never copied.
            newInstance.m_AsUser = m_AsUser;
            newInstance.m_storageMapper = m_storageMapper;
            newInstance.m_connectionString = m_connectionString;
            newInstance.m_CachedShemaVersion = new Dictionary<string, Version>(CachedShemaVersion);
            newInstance.WorkMemInKB = WorkMemInKB;
            newInstance.CanUseCTE = CanUseCTE;

            return newInstance;
        }

        /// <summary>
        /// Returns True if the SQL connection string is initialized .
        /// </summary>
        /// <remarks>
        /// After this method, the connection may still be not usable , because the user has not performed the Login or the Intialize yet.
        /// </remarks>
        /// <returns></returns>
        public bool IsInitialized()
        {
            return !string.IsNullOrEmpty(m_connectionString);
        }

        /// <summary>
        /// True if connection object exist and is opened.
        /// </summary>
        public bool IsOpen()
        {
            // A closed or broken connection is disposed and unregistered here, so this check also
            // cleans up the calling thread's entry.
            if (CurrentConnection == null)
            {
                return false;
            }
            else if (CurrentConnection.State == ConnectionState.Closed || CurrentConnection.State == ConnectionState.Broken)
            {
                try
                {
                    // Errors from disposing a dead connection are ignored; the state is cleared
                    // either way.
                    CurrentConnection.Dispose();
                }
                catch { }
                CurrentConnection = null;
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if the storage is read only.
        /// </summary>
        /// <returns></returns>
        public bool IsReadOnly()
        {
            return GetCurrent().m_ReadOnly;
        }

        /// <summary>
        /// return true if a transaction is in progress
        /// </summary>
        /// <returns></returns>
        public bool HasTransaction()
        {
            return CurrentTransaction != null;
        }

        /// <summary>
        /// Creates a new DbStorageRef with the specified DbStorage
        /// </summary>
        public DbStorageRef NewReference()
        {
            return new DbStorageRef(this);
        }

        /// <summary>
        /// Open the the database connection.
        /// </summary>
        /// <remarks>
        /// The status of thz database has to be in "Login" state.
        /// </remarks>
        /// <param name="readOnly"></param>
        public void Open(bool readOnly = true)
        {
            // set it before open to allow reentrancy
            GetCurrent().m_ReadOnly = readOnly;
            // Assigning a non-null value registers this thread's CurrentInfo, which keeps the
            // read-only flag set above.
            CurrentConnection = ConnectionPool.Instance.Get(this);
            if( CurrentConnection == null )
            {
                throw new Exception("Unable to connect with the database.");
            }
        }

        /// <summary>
        /// Close the database connection.
        /// </summary>
        public virtual void Close()
        {
            // A pooled connection goes back to the pool. One marked for disposal is destroyed
            // instead, and a failure there is only logged.
            if (!NeedsToDisposeConnection)
            {
                ConnectionPool.Instance.Release(CurrentConnection);
            }
            else
            {
                try
                {
                    CurrentConnection.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }
            }

            // Clearing the connection also removes the thread's entry, dropping its transaction
            // and on-commit actions.
            CurrentConnection = null;
         }

        /// <summary>
        /// Login to a specified database.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="asUser"></param>
        /// <returns></returns>
        public bool Login(string userName, System.Security.SecureString password, string asUser=null)
        {
            return Login(new User(userName,password), asUser);
        }

        /// <summary>
        /// Login to a specified database
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool Login(User user, string asUser=null)
        {
            bool success = false;

            m_user = user;
            m_AsUser = asUser;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Login"))
            {
                try
                {
                    // Login only proves the connection can open. It is opened read-only and closed
                    // again at once.
                    m_connectionString = ToConnectionString();

                    Open(true);

                    success = true;
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to open storage. {0}", e.Message);
                }
            }

            // Runs after the using block, so the connection is released whether or not the open
            // succeeded.
            if (IsOpen())
            {
                Close();
            }

            if (!success)
            {
                m_connectionString = null;
                this.m_user = null;
                this.m_AsUser = null;
            }

            return success;
        }

        /// <summary>
        /// Logout from current database
        /// </summary>
        /// <returns></returns>
        public void Logout()
        {

            if (IsInitialized())
                Terminate();

            this.m_user = null;
            this.m_AsUser = null;
        }

        /// <summary>
        /// Opens the database and creates any schemas not already in the database
        /// </summary>
        /// <param name="progress">Reports the progress of the schema creation</param>
        /// <returns></returns>
        public bool Initialize(IJCProgress progress = null, bool allowUpdate = false)
        {
            bool bSucceeded = false;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Initialize"))
            {
                try
                {
                    // Opens read-write because schema creation may run. If the connection cannot
                    // open, the exception is caught below and false is returned.
                    Open(false);

                    if (!m_databaseDescriptor.IsKindOf(this))
                        throw new Exception("invalid database type!");

                    m_storageMapper = new DbStorageMapper();

                    if (m_databaseDescriptor.Schemas.Any())
                    {
                        // Get the data access objects
                        foreach (Schema s in m_databaseDescriptor.Schemas)
                        {
                            // Mappings are registered before IsUpdateNeeded because the update
                            // check and schema creation resolve table names through the mapper.
                            s.GetAttributesMapping(this, m_storageMapper);
                        }

                        // If it needs an update, except if the schema creation fail
                        if (IsUpdateNeeded())
                        {
                            bool bAlwaysAllowSchemaUpdateOnInit = false;
                            bool.TryParse(ConfigurationManager.AppSettings["AlwaysAllowSchemaUpdateOnInitialize"] ?? "false", out bAlwaysAllowSchemaUpdateOnInit);

                            if( (bAlwaysAllowSchemaUpdateOnInit == false) && (allowUpdate == false) )
                                throw new SchemaUpdateNotAllowedException(CoreStrings.SchemaUpdateNotAllowedExceptionMsg);

                            // The transaction reuses the connection opened above through
                            // DbStorageRef, and rethrow is true so a failed creation reaches the
                            // catch below.
                            if (Transaction(() =>
                            {
                                return CreateSchemas(progress);
                            }, false, true) != Status.Success)
                            {
                                throw new Exception("Create schema failed!");
                            }
                        }
                    }

                    if ((m_user != null) && (m_user.Login(this) != Status.Success))
                        throw new Exception("user login failed!");

                    bSucceeded = true;
                }
                catch (SchemaUpdateNotAllowedException ex)
                {
                    ml.Error("an exception occurred when trying to connect to storage \"{0}\". {1}", m_databaseDescriptor.Name, ex.Message);
                    bSucceeded = false;
                    throw ex;
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to connect to storage \"{0}\". {1}", m_databaseDescriptor.Name, e.Message);

                    bSucceeded = false;
                }
                finally
                {
                    // A failed initialization drops the mapper, so table lookups fail until
                    // Initialize or InitializeFromSerialization succeeds.
                    if (!bSucceeded)
                        m_storageMapper = null;

                    // A failed schema creation leaves its transaction open: it is rolled back
                    // before the connection goes back to the pool.
                    if (IsOpen())
                        Rollback();

                    if (IsOpen())
                        Close();
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Builds the mappings without opening a connection and without checking or creating
        /// schemas.
        /// </summary>
        internal bool InitializeFromSerialization()
        {
            bool bSucceeded = false;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Initialize"))
            {
                try
                {
                    m_storageMapper = new DbStorageMapper();

                    // Get the data access objects
                    if (m_databaseDescriptor.Schemas.Any())
                    {
                        foreach (Schema s in m_databaseDescriptor.Schemas)
                        {
                            s.GetAttributesMapping(this, m_storageMapper, false);
                        }
                    }

                    bSucceeded = true;
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to initialize the storage \"{0}\". {1}", m_databaseDescriptor.Name, e.Message);

                    bSucceeded = false;
                }
                finally
                {
                    if (!bSucceeded)
                        m_storageMapper = null;
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Needs the mapper from a successful Initialize, since a null mapper makes the mapping
        /// call fail. Exceptions inside the transaction are turned into a status, not rethrown.
        /// </summary>
        public Status RegisterSchema(Schema schema)
        {
            schema.GetAttributesMapping(this, m_storageMapper);

            return Transaction(() =>
                {
                    return schema.Create(this);
                },false, false
            );
        }

        /// <summary>
        /// Terminates the storage
        /// </summary>
        public void Terminate()
        {
            // Only forgets the connection string. Open connections and the user are left
            // untouched.
            m_connectionString = null;
        }

        /// <summary>
        /// begins a transaction on the database
        /// </summary>
        public void BeginTransaction()
        {
            // Needs an open connection on this thread, or this throws.
            CurrentTransaction = CurrentConnection.BeginTransaction();
        }

        /// <summary>
        /// Ends a transaction
        /// </summary>
        /// <param name="status"></param>
        public void EndTransaction(Status status)
        {
            // With no transaction this does nothing. After commit or rollback the transaction is
            // cleared, which also clears the on-commit actions.
            if (CurrentTransaction != null)
            {
                // if all is ok, commit actions to database
                if (status == Status.Success)
                {
                    // commit
                    Commit();
                }
                else
                {
                    // rollback
                    Rollback();
                }

                CurrentTransaction = null;
             }
        }

        /// <summary>
        /// Commits the current transaction on the local database
        /// </summary>
        public void Commit()
        {
            if (CurrentTransaction != null)
            {
                // On-commit actions run only after a successful database commit, and before the
                // transaction is cleared, because clearing it wipes the list.
                CurrentTransaction.Commit();
                ExecuteOnCommit();
                CurrentTransaction = null;
            }
        }

        /// <summary>
        /// Rolls back the current transaction on the local database
        /// </summary>
        public void Rollback()
        {
            if (CurrentTransaction != null)
            {
                // On-commit actions are dropped without running, because clearing the transaction
                // clears the list.
                CurrentTransaction.Rollback();
                CurrentTransaction = null;
            }
        }

        /// <summary>
        /// Return true if the table exists
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool IsTableExist(string tableName)
        {
            bool bIsTableExist = false;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "IsTableExist"))
            {
                if (string.IsNullOrEmpty(tableName) == true)
                {
                    ml.Error("tableName is not defined!");
                    return false;
                }

                try
                {
                    DbCommand cmd = CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = BuildIsTableExist(tableName).CommandText;

                    // The query must return one scalar that converts to bool. Any failure is
                    // logged at info level and counts as not existing.
                    bIsTableExist = Convert.ToBoolean(cmd.ExecuteScalar());
                }
                catch (System.Exception e)
                {
                    ml.Info("An error occured when trying to check if the {0} table exists.", tableName, e.Message);
                }
            }

            return bIsTableExist;
        }

        /// <summary>
        /// check if all tables exist
        /// </summary>
        /// <param name="tablesName"></param>
        /// <returns></returns>
        public bool IsTablesExist(List<string> tablesName)
        {
            bool bIsTablesExist = false;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "IsTablesExist"))
            {
                // A null list throws here; the null case is not handled.
                if( tablesName.Count == 0 )
                {
                    ml.Error("tablesName is empty!");
                    return false;
                }

                try
                {
                    DbCommand cmd = CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = BuildIsTablesExist(tablesName).CommandText;

                    // The query must return how many of the named tables exist. The result is true
                    // only if that count equals the list length, so a duplicate name in the list
                    // makes it false.
                    bIsTablesExist = Convert.ToInt32(cmd.ExecuteScalar()) == tablesName.Count();
                }
                catch (System.Exception e)
                {
                    ml.Info("An error occured when trying to check if tables exists.", e.Message);
                }
            }

            return bIsTablesExist;
        }


        /// <summary>
        /// Simple builder to grant select privilege to the database owner. For Geode or any storage that need to select tables to get owner.
        /// Generic implementation can cover whole needs but some storages like Geode might use PostgreSQL specifics commands
        /// Return true if database owner has been set is set with success.
        /// </summary>
        /// <param name="schemaName">Schema to manage privileges.</param>
        /// <returns>True if privileges, false otherwise.</returns>
        public Status GrantToDatabaseOwner(string schemaName)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "GrantToDatabaseOwner"))
            {
                if (string.IsNullOrEmpty(schemaName) == true)
                {
                    ml.Error("schemaName is not defined!");
                    return Status.InvalidArguments;
                }

                // If there is no owner, nothing is sent and UnknownError is returned. Command
                // exceptions are not caught.
                string owner = GetOwner();
                if (!string.IsNullOrEmpty(owner))
                {
                    DbCommand cmd = CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = BuildGrantToOwner(owner, schemaName).CommandText;
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    status = Status.UnknownError;
                }
            }
            return status;
        }

        /// <summary>
        /// This method will check referential integrity.
        /// Every rows will be checked.
        /// </summary>
        public virtual Status CheckReferenceIntegrity()
        {
            return Status.Success;
        }

        /// <summary>
        /// This method will check if the foreign key id are coherent with between tables
        /// Generaly got called by a DASchema::CheckReferenceIntegrity
        /// </summary>
        public virtual Status CheckForeignKeyIds(string tableName, string idColumnName, int id)
        {
            return Status.Success;
        }

        public virtual Status ReplaceForeignKeyId(string schema, string table, int newId, int[] oldIds, params string[] ignores)
        {
            return Status.Success;
        }

        /// <summary>
        /// get if a schema entity has a table
        /// </summary>
        /// <param name="entityKey"></param>
        /// <returns></returns>
        public bool HasTable(System.Enum entityKey)
        {
            return m_storageMapper.HasTable(entityKey);
        }

        /// <summary>
        /// get the Table name
        /// </summary>
        /// <param name="entityKey"></param>
        /// <returns></returns>
        public string TableName(System.Enum entityKey)
        {
            // With temporary tables on, every mapped name gets the suffix, for example "item"
            // becomes "item_tmp".
            if (UseTemporaryTables == false)
            {
                return m_storageMapper.TableName(entityKey);
            }
            else
            {
                return m_storageMapper.TableName(entityKey) + "_tmp";
            }
        }

        /// <summary>
        /// Get the attribute mapping
        /// </summary>
        /// <param name="entityKey"></param>
        /// <returns></returns>
        public StorageAttributesMapper GetAttributesMapping(System.Enum entityKey)
        {
            return m_storageMapper.AttributesMapping(entityKey);
        }

        /// <summary>
        /// Make the methode transactional
        /// </summary>
        /// <param name="methodToCall">Delegate to the Transaction method</param>
        /// <param name="rethrow">rethrow on exception</param>
        public Status Transaction(MethodInTransaction methodToCall, bool checkReferenceIntegrity = false, bool rethrow = false)
        {
            Status status = Status.Success;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Transaction"))
            {
                DbStorageRef storageRef = NewReference();

                try
                {
                    storageRef.Open(false);
                    storageRef.BeginTransaction();
                    status = methodToCall();
                    if (checkReferenceIntegrity && (status == Status.Success))
                    {
                        status = storageRef.CheckReferenceIntegrity();
                    }
                    storageRef.EndTransaction(status);
                    storageRef.Close();
                }
                catch (Exception exception)
                {
                    // An owning reference rolls back and closes, and the exception becomes a
                    // status. A non-owning reference rethrows right here, so the logging below is
                    // skipped and the outer call handles it.
                    status = storageRef.Close(exception);
                    Log.Error(exception, (string)null);
                    ml.Error("an exception occurred when trying to call{0} in a storage transaction. {1}", methodToCall.Method.Name, exception.Message);

                    if (rethrow)
                        throw;
                }
            }

            return status;
        }

        /// <summary>
        /// return current time from the database
        /// </summary>
        /// <returns></returns>
        public virtual DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        public virtual void ReloadTypes()
        {
        }

        #region DbCommand Creations

        /// <summary>
        /// Return the key value store
        /// </summary>
        /// <returns></returns>
        public KeyValueStore KeyValueStore
        {
            get
            {
                if (m_KeyValueStore == null)
                    m_KeyValueStore = CreateKeyValueStore();

                return m_KeyValueStore;
            }
        }

        public bool UseTemporaryTables { get; set; } = false;

        /// <summary>
        /// Database Owner user for super admin access
        /// </summary>
        public string DefaultAdminUser { get; protected set; }

        /// <summary>
        /// Set Work Mem Size to use, base storage do not have usage of it but PostgreStorage has
        /// </summary>
        public int WorkMemInKB { get; set; } = 0;

        public bool CanUseCTE { get; set; } = true;

        #endregion

        #region Get Schema versions

        /// <summary>
        /// return the schema cached version
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Version GetCachedSchemaVersion(string name)
        {
            // Reads through the property so the cache is created on first use. A name that was
            // never set gives null.
            if (CachedShemaVersion.TryGetValue(name, out Version ver))
            {
                return ver;
            }
            return null;
        }

        /// <summary>
        /// set the hash table of schema version
        /// </summary>
        /// <param name="name"></param>
        /// <param name="version"></param>
        public void SetCachedSchemaVersion(string name, Version version)
        {
            CachedShemaVersion[name] = version;
        }

        /// <summary>
        /// initialize the hashtable of schema version
        /// </summary>
        public void InitializeCachedShemaVersion()
        {
            m_CachedShemaVersion = new Dictionary<string, Version>();
        }
        #endregion

        /// <summary>
        /// Return a boolean representing the shema existence in the database
        ///
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsSchemaCreated(string name, string minVersionStr)
        {
            // minVersionStr must parse as a Version, for example "2.1", or this throws. A schema
            // missing from the cache counts as not created.
            Version minVersion = new Version(minVersionStr);
            Version databaseVersion = GetCachedSchemaVersion(name);

            if (databaseVersion == null || minVersion > databaseVersion)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        protected Dictionary<string, Version> CachedShemaVersion
        {
            get
            {
                if (m_CachedShemaVersion == null)
                    InitializeCachedShemaVersion();

                return m_CachedShemaVersion;
            }
        }

        public User User
        {
            get
            {
                return m_user;
            }
            protected set
            {
                m_user = value;
            }


        }
        public DatabaseDescriptor DbDescriptor
        {
            get
            {
                return m_databaseDescriptor;
            }

        }
        public ConnectionDescriptor ConnectionDescriptor
        {
            get
            {
                return m_connectionDescriptor;
            }
        }


        public string ConnectionString
        {
            get
            {
                return m_connectionString;
            }
            protected set
            {
                m_connectionString = value;
            }
        }

        /// <summary>
        /// Return true if this type of data storage support Schema
        /// </summary>
        public bool SupportsSchemaName{ get; protected set; }

        /// <summary>
        /// Return true if this type of data storage support more refined privilege system
        /// </summary>
        public bool SupportsPrivileges { get; protected set; }

        /// <summary>
        /// Set true to ignore Foreign ID check for special case like destination merge
        /// </summary>
        public bool IsCheckIntegretyDeactivated { get; set; }
        #region private methods

        /// <summary>
        /// Say current connection
        /// </summary>
        protected DbConnection CurrentConnection
        {
            get => GetCurrent().m_Connection;
            // Setting null unregisters the thread even when no connection was stored. Setting a
            // value registers the thread's CurrentInfo the first time.
            set
            {
                var cur = GetCurrent();
                // Remove current connection
                if (value == null)
                {
                    if (cur.m_Connection != null)
                    {
                        cur.m_Connection = null;
                    }
                    m_CurrentInfo.TryRemove(Thread.CurrentThread.ManagedThreadId, out cur);
                }
                else // Add new connection
                {
                    if (cur.m_Connection == null)
                        m_CurrentInfo.TryAdd(Thread.CurrentThread.ManagedThreadId, cur);
                    cur.m_Connection = value;
                }
            }
        }

        /// <summary>
        /// Say current transaction
        /// </summary>
        protected DbTransaction CurrentTransaction
        {
            get => GetCurrent().m_Transaction;
            set
            {
                var cur = GetCurrent();
                // With no connection on this thread the assignment is ignored, so a transaction
                // cannot exist without a connection.
                if (cur.m_Connection != null)
                {
                    cur.m_Transaction = value;
                    cur.ClearOnCommit();
                }
            }
        }

        /// <summary>
        /// Actions added outside a transaction are silently dropped.
        /// </summary>
        public void AddOnCommit(Action value)
        {
            var cur = GetCurrent();
            if (cur.m_Connection != null && cur.m_Transaction != null)
                cur.AddOnCommit(value);
        }

        public void ExecuteOnCommit()
        {
            // Exceptions from on-commit actions are logged, not thrown, because the database
            // commit has already happened.
            try
            {
                var cur = GetCurrent();
                if (cur.m_Connection != null)
                    cur.ExecuteOnCommit();
            }
            catch (Exception exception)
            {
                Log.Error("DbStorage.ExecuteOnCommit threw an exception : ");
                LoggerHelper.Exception(Log, exception);
            }
        }

        /// <summary>
        /// Login as user
        /// </summary>
        /// <value>The name of the as user.</value>
        internal string AsUser => m_AsUser;

        /// <summary>
        /// If need to close connection when closing
        /// </summary>
        protected bool NeedsToDisposeConnection
        {
            get
            {
                return GetCurrent().NeedsToDisposeConnection;
            }
            set
            {
                GetCurrent().NeedsToDisposeConnection = value;
            }
        }

        /// <summary>
        /// Create the schemas
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        private Status CreateSchemas(IJCProgress progress = null)
        {
            // The lock is taken first so concurrent initializers do not create the same schemas at
            // once.
            Status status = SetLock("CreateSchema");

            if (status == Status.Success)
            {
                foreach (Schema s in m_databaseDescriptor.Schemas)
                {
                    Status schemaStatus = s.Create(this, progress);

                    // Each schema overwrites the status. AlreadyExists counts as success.
                    status = (schemaStatus == Status.AlreadyExists) ? Status.Success : schemaStatus;
                    if (status != Status.Success)
                        break;
                }
            }
            return status;
        }

        /// <summary>
        /// return true if the database need to update
        /// </summary>
        /// <returns></returns>
        private bool IsUpdateNeeded()
        {
            foreach (Schema s in m_databaseDescriptor.Schemas)
            {
                if (s.IsUpdateNeeded(this))
                    return true;
            }
            return false;
        }

        #endregion

        /// <summary>   Creates a storage from its serializable form. </summary>
        ///
        /// <returns>   The new database storage. </returns>
        internal static DbStorage FromSerializableStorage(SerializableDbStorage serializableStorage, Context context)
        {
            ConnectionDescriptor connDesc = ConnectionDescriptor.FromSerializableConnectionDescriptor(serializableStorage.ConnectionDescriptor);
            DatabaseDescriptor dbDesc = DatabaseDescriptor.FromSerializableDatabaseDescriptor(serializableStorage.DatabaseDescriptor, serializableStorage.DatabaseName);

            // Create Storage
            DbStorage storage = new PostgresDbStorage(dbDesc, connDesc);
            storage.User = new User(serializableStorage.UserName, serializableStorage.Password.ToSecureString(), context);
            storage.User.IsInternal = serializableStorage.IsUserInternal;
            storage.m_AsUser = serializableStorage.AsUserName;
            storage.m_connectionString = storage.ToConnectionString();

            // Set update to all Schema DataAccess to have same version as server
            foreach (Schema s in dbDesc.Schemas)
            {
                DASchema das = s.DataAccessInstance(storage);
                storage.SetCachedSchemaVersion(das.Name, s.DataAccessInstance(storage).Version);
            }

            return storage;
        }

        /// <summary>
        /// Convert to serializable storage. Mainly used to send storage informations to client
        /// </summary>
        /// <returns>The serializable strorage.</returns>
        internal SerializableDbStorage ToSerializableStrorage()
        {
            return new SerializableDbStorage()
            {
                DatabaseName = m_databaseDescriptor.Name,
                UserName = User.Name,
                IsUserInternal = User.IsInternal,
                Password = User.Password.ToPlainTextString(),
                AsUserName = AsUser,
                ConnectionDescriptor = ConnectionDescriptor.ToSerializableConnectionDescriptor(),
                DatabaseDescriptor = m_databaseDescriptor.ToSerializableDatabaseDescriptor()
            };
        }
    }

}
