/*
 * Criteria-based operations differ from key-based ones: Find, Count and the criteria Delete build
 * their statements through DAKeyValueItem, while Get, Add, Update and the key Delete run SQL from
 * the abstract builders. Outcomes come back as values rather than exceptions: writes return a
 * Status, Get a string, Find a sequence or null, Count a number. Each public method logs its
 * exceptions through a method logger named after the operation.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Filter;
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Runs each key-value operation on its own storage reference: open, optional transaction, the
    /// Do* step, then close. Subclasses supply only the SQL text.
    /// </summary>
    public abstract class KeyValueStore
    {
        /// <summary>
        /// Shared by every call; each public operation draws its own reference from it, while the
        /// Do* steps create their commands directly from it.
        /// </summary>
        protected DbStorage m_Storage;
        private Logger m_logger;

        /// <summary>
        /// The SQL must yield the value as the first column of its first row, since DoGet reads it
        /// with ExecuteScalar.
        /// </summary>
        public abstract string BuildGetCommand(string key);

        /// <summary>
        /// The SQL must generate the key and return it as a scalar; keyLenght only reaches this
        /// builder, which decides what it means.
        /// </summary>
        public abstract string BuildAddCommand(string value, string user, int keyLenght);
        /// <summary>
        /// Run with ExecuteNonQuery, so the SQL needs to return nothing and its row count is
        /// ignored.
        /// </summary>
        public abstract string BuildAddCommand(string key, string value, string user);

        /// <summary>
        /// The SQL must return a scalar that converts to true when the entry was deleted; any other
        /// result makes Delete report UnknownError.
        /// </summary>
        public abstract string BuildDeleteCommand(string key, string user, bool hardDelete);

        /// <summary>
        /// Same contract as the delete builder: a scalar converting to true means the update
        /// happened.
        /// </summary>
        public abstract string BuildUpdateCommand(string key, string value, string user);

        public KeyValueStore(DbStorage storage)
        {
            // The storage is not checked here; every operation later calls NewReference and
            // CreateCommand on it.
            m_Storage = storage;
        }

        /// <summary>
        /// On success key holds the generated key; on any failure it stays empty or whatever the
        /// server returned, and the status says which.
        /// </summary>
        public Status Add(string value, string user, int keyLenght, out string key)
        {
            Status status = Status.Success;
            // Assigned first so the out parameter has a value on every path, including the catch.
            key = string.Empty;
            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Add"))
            {
                // NewReference runs before the try, so an exception thrown by it leaves this
                // method instead of becoming a status; the same holds in every public operation.
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(false);
                    // BeginTransaction must follow Open; on success EndTransaction and then Close
                    // finish the work in that order, and the catch replaces both with
                    // Close(exception).
                    dbStorageRef.BeginTransaction();

                    status = DoAdd(value, user, keyLenght, out key);

                    // EndTransaction receives the status, so a non-success result from DoAdd
                    // reaches the transaction end as well as the caller.
                    dbStorageRef.EndTransaction(status);
                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    // Close(exception) both releases the reference and yields the status returned
                    // to the caller.
                    status = dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to add a key value entry. {0}", exception.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// Stores a value under a caller-chosen key. Nothing is read back, so any failure of the
        /// insert can only surface as an exception, which Close(exception) turns into the returned
        /// status.
        /// </summary>
        public Status Add(string key, string value, string user)
        {
            Status status = Status.Success;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Add"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(false);
                    dbStorageRef.BeginTransaction();

                    // This overload's DoAdd returns nothing, so status stays Success unless the
                    // insert throws.
                    DoAdd(key, value, user);

                    dbStorageRef.EndTransaction(status);
                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    status = dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to add a key value entry. {0}", exception.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// Returns an empty string when the read fails; a missing key may give null from the cast,
        /// so callers cannot tell the two apart by value alone.
        /// </summary>
        public string Get(string key)
        {
            string value = string.Empty;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Get"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    // Read-only operations open with true and start no transaction.
                    dbStorageRef.Open(true);

                    value = DoGet(key);

                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    // The status from Close(exception) is dropped; if DoGet had already returned
                    // and only Close threw, value keeps what was read and is returned although the
                    // failure is logged.
                    dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to get the value from a key. {0}", exception.Message);
                }
            }

            return value;
        }

        /// <summary>
        /// The status is DoDelete's, so a delete the SQL reports as false ends the transaction with
        /// UnknownError though nothing was thrown.
        /// </summary>
        public Status Delete(string key, string user, bool hardDelete)
        {
            Status status = Status.Success;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(false);
                    dbStorageRef.BeginTransaction();

                    status = DoDelete(key, user, hardDelete);

                    dbStorageRef.EndTransaction(status);
                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    status = dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to delete a key value entry. {0}", exception.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// DoDelete for criteria catches its own exceptions, so a failing statement arrives here as
        /// UnknownError, logged by DoDelete's logger rather than this method's, and the catch below
        /// only sees failures of opening, the transaction or closing.
        /// </summary>
        public Status Delete(ICriteria criteria, bool hardDelete)
        {
            Status status = Status.Success;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(false);
                    dbStorageRef.BeginTransaction();

                    status = DoDelete(criteria, hardDelete);

                    dbStorageRef.EndTransaction(status);
                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    status = dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to delete a key value entry. {0}", exception.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// The status comes from DoUpdate, so an update the SQL reports as not done yields
        /// UnknownError without an exception, and that status reaches EndTransaction.
        /// </summary>
        public Status Update(string key, string value, string user)
        {
            Status status = Status.Success;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Update"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(false);
                    dbStorageRef.BeginTransaction();

                    status = DoUpdate(key, value, user);

                    dbStorageRef.EndTransaction(status);
                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    status = dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to update a value entry. {0}", exception.Message);
                }
            }

            return status;
        }

        public IEnumerable<KeyValueStoreItem> Find(ICriteria criteria)
        {
            IEnumerable<KeyValueStoreItem> values = null;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Find"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(true);

                    values = DoFind(criteria);

                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to find a value entry. {0}", exception.Message);
                    // Null means failure; an empty sequence means no match.
                    values = null;
                }
            }

            return values;
        }

        /// <summary>
        /// The value from DoCount is returned as is, so a negative result reaches the caller.
        /// </summary>
        public long Count(ICriteria criteria)
        {
            long count = 0;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "Count"))
            {
                DbStorageRef dbStorageRef = m_Storage.NewReference();

                try
                {
                    dbStorageRef.Open(true);
                    count = DoCount(criteria);
                    dbStorageRef.Close();
                }
                catch (Exception exception)
                {
                    dbStorageRef.Close(exception);
                    methodLogger.Error("an exception occurred when trying to count a value entry. {0}", exception.Message);
                    // On failure the count is 0, the same as an empty match.
                    count = 0;
                }
            }

            return count;
        }

        protected virtual Status DoAdd(string value, string user, int keyLenght, out string key)
        {
            using (DbCommand command = m_Storage.CreateCommand())
            {
                // keyLenght goes only to the builder; nothing here checks the returned key's
                // length against it.
                command.CommandText = BuildAddCommand(value, user, keyLenght);
                // A null or whitespace key from the server counts as failure even though no
                // exception occurred.
                key = command.ExecuteScalar().CastTo<string>();
            }

            // Example: a server returning two spaces makes IsNullOrWhiteSpace true, so the result
            // is UnknownError while key still holds the two spaces, which Add passes back to its
            // caller.
            if (string.IsNullOrWhiteSpace(key))
                return Status.UnknownError;

            return Status.Success;
        }

        protected virtual void DoAdd(string key, string value, string user)
        {
            using (DbCommand command = m_Storage.CreateCommand())
            {
                command.CommandText = BuildAddCommand(key, value, user);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Any exception from the command goes up to Get, which logs it and returns its default.
        /// </summary>
        protected virtual string DoGet(string key)
        {
            string value = string.Empty;

            using (DbCommand command = m_Storage.CreateCommand())
            {
                command.CommandText = BuildGetCommand(key);
                value = command.ExecuteScalar().CastTo<string>();
            }
            
            return value;
        }

        protected virtual Status DoDelete(string key, string user, bool hardDelete)
        {
            bool deleted = false;

            using (DbCommand command = m_Storage.CreateCommand())
            {
                command.CommandText = BuildDeleteCommand(key, user, hardDelete);
                // Example: a delete whose SQL returns false leaves deleted false, so UnknownError
                // is returned; hard and soft deletes take the same path, and only
                // BuildDeleteCommand sees hardDelete.
                deleted = command.ExecuteScalar().CastTo<bool>();
            }

            if (!deleted)
                return Status.UnknownError;

            return Status.Success;
        }

        /// <summary>
        /// The statement is built by DAKeyValueItem rather than the abstract builders, so
        /// subclasses do not supply this SQL. The affected-row count is ignored, so criteria
        /// matching nothing still give Success.
        /// </summary>
        protected virtual Status DoDelete(ICriteria criteria, bool hardDelete)
        {
            Status status = Status.Success;
            try
            {
                DbStorage storage = m_Storage;
                DAKeyValueItem daKeyValueItem = new DAKeyValueItem(storage);
                using (DbCommand command = m_Storage.CreateCommand())
                {
                    QueryBuilder queryBuilder = daKeyValueItem.BuildDeleteCommand(criteria, hardDelete);
                    command.CommandText = queryBuilder.CommandText;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                status = Status.UnknownError;
            }

            return status;
        }

        protected virtual Status DoUpdate(string key, string value, string user)
        {
            bool updated = false;

            using (DbCommand command = m_Storage.CreateCommand())
            {
                command.CommandText = BuildUpdateCommand(key, value, user);
                updated = command.ExecuteScalar().CastTo<bool>();
            }

            if (!updated)
                return Status.UnknownError;

            return Status.Success;
        }

        protected virtual IEnumerable<KeyValueStoreItem> DoFind(ICriteria criteria)
        {
            DbStorage storage = m_Storage;
            DAKeyValueItem daKeyValueItem = new DAKeyValueItem(storage);
            List<JCAttributeCollection> values = null;

            // Load fills values with one attribute collection per matching row; on any other
            // status null is returned without an exception, so Find passes it on without logging
            // anything.
            if (daKeyValueItem.Load(daKeyValueItem.BuildFindCommand(criteria), out values) != Status.Success)
            {
                return null;
            }

            // The list is built in full here, so the sequence is complete before Find closes the
            // storage reference.
            List<KeyValueStoreItem> result = new List<KeyValueStoreItem>();
            foreach (JCAttributeCollection attributes in values)
            {
                result.Add(new KeyValueStoreItem(attributes));
            }

            return result;
        }

        protected virtual long DoCount(ICriteria criteria)
        {
            // -1 marks that the count query did not succeed or returned null; only an exception in
            // Count yields 0.
            long count = -1;

            DAKeyValueItem daKeyValueItem = new DAKeyValueItem(m_Storage);

            object scalar = null;
            // This ExecuteScalar is DAKeyValueItem's, which reports through a status and an out
            // value instead of returning the scalar.
            if (daKeyValueItem.ExecuteScalar(
                daKeyValueItem.BuildCountCommand(criteria),
                out scalar) == Status.Success)
            {
                if (scalar != null)
                {
                    // Reached only for a successful query with a non-null scalar; CastTo converts
                    // it to long.
                    count = scalar.CastTo<long>();
                }
            }

            return count;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.Storage.KeyValueStorage");
                }

                return m_logger;
            }
        }
    }
}
