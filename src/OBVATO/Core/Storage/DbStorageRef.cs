using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Tracks whether this reference opened the connection or started the transaction, so that only
    /// the opener closes or ends it.
    /// </summary>
    public class DbStorageRef
    {
        /// <summary>
        /// Sayy Constructor
        /// </summary>
        /// <param name="storage"></param>
        public DbStorageRef(DbStorage storage)
        {
            m_storage = storage;
        }

        /// <summary>
        /// Say Constructor
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="storageOwnership"></param>
        public DbStorageRef(DbStorage storage, bool storageOwnership)
        {
            m_storage = storage;
            m_storageOwner = storageOwnership;
        }

        /// <summary>
        /// Open database if it's not allready open
        /// </summary>
        /// <param name="readOnly"></param>
        public void Open(bool readOnly = true)
        {
            // Reusing a read-only connection for writing throws. Reusing a read-write connection
            // for reading is allowed.
            if (m_storage.IsOpen())
            {
                if (m_storage.IsReadOnly() && !readOnly)
                    throw new Exception("Try to open read/write an read only storage");
            }
            else
            {
                m_storageOwner = true;
                m_storage.Open(readOnly);
            }
        }

        /// <summary>
        /// Close Database connection
        /// </summary>
        public void Close()
        {
            if (m_storageOwner)
            {
                m_storage.Close();
             }
        }

        /// <summary>
        /// Close database with an exception
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public Status Close(Exception exception)
        {
            Status status = m_storage.GetStatus(exception);

            if (m_storageOwner)
            {
                // close transaction is not done by the close
                if (m_storage.HasTransaction())
                    m_storage.Rollback();

                if (m_storage.IsOpen())
                {
                    m_storage.Close();
                    return status;
                }
            }
            else
            {
                // A non-owner leaves cleanup to the reference that opened the storage and passes
                // the exception on.
                throw exception;
            }

            return status;
        }

        /// <summary>
        /// Begin a Database transaction
        /// </summary>
        public void BeginTransaction()
        {
            // Reset on each call, so this reference ends only a transaction it started itself.
            m_transactionOwner = false;

            if (!m_storage.HasTransaction())
            {
                m_storage.BeginTransaction();
                m_transactionOwner = true;
            }
        }

        /// <summary>
        /// Close a Database transaction
        /// </summary>
        /// <param name="status"></param>
        public void EndTransaction(Status status)
        {
            if (m_transactionOwner)
            {
                m_storage.EndTransaction(status);
                m_transactionOwner = false;
            }
        }

        public Status CheckReferenceIntegrity()
        {
            if (IsOwner)
                return Storage.CheckReferenceIntegrity();
            else
                return Status.Success;
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public DbStorage Storage
        {
            get
            {
                return m_storage;
            }
        }

        /// <summary>
        /// is in owner of the storage connection
        /// </summary>
        public bool IsOwner
        {
            get
            {
                return m_storageOwner;
            }
        }

        #region private members
        DbStorage m_storage = null;
        bool m_storageOwner = false;
        bool m_transactionOwner = false;
        #endregion
    }
}
