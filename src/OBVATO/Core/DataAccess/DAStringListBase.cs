using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Base of the data access to string lists. Load, Save and Delete open the storage, run the
    /// subclass's Do* step and turn an exception into the storage's status of it.
    /// </summary>
    internal abstract class DAStringListBase<T> where T : class
    {
        protected DbStorage m_storage;
        private Logger m_logger;

        protected DAStringListBase(DbStorage storage)
        {
            m_storage = storage;
        }

        /// <summary>
        /// What a tracked item of the list undergoes when it is saved.
        /// </summary>
        protected enum Operation
        {
            Insert,
            Update,
            Delete
        }

        internal abstract void DoLoad(T list);

        internal abstract void DoSave(T list, bool isNew);

        /// <summary>
        /// Lists that can be deleted as a whole override this; the others refuse it.
        /// </summary>
        internal virtual void DoDelete(T list)
        {
            throw new NotSupportedException("A whole " + typeof(T).Name + " cannot be deleted.");
        }

        public Status Load(T list)
        {
            return Run("Load", true, () => DoLoad(list));
        }

        public Status Save(T list, bool isNew)
        {
            return Run("Save", false, () => DoSave(list, isNew));
        }

        public Status Delete(T list)
        {
            return Run("Delete", false, () => DoDelete(list));
        }

        private Status Run(string name, bool readOnly, Action action)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, name))
            {
                if (m_storage == null)
                {
                    ml.Error("storage not defined!");
                    return Status.InvalidArguments;
                }

                // The storage is opened here when the caller has not opened it (read-only for a
                // load), as the other data-access classes that run their own commands do.
                DbStorageRef storageRef = m_storage.NewReference();
                try
                {
                    storageRef.Open(readOnly);
                    action();
                    return Status.Success;
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred in {0}. {1}", name, e.Message);
                    return m_storage.GetStatus(e);
                }
                finally
                {
                    // A connection that could not be opened is not handed back to the pool.
                    if (m_storage.IsOpen())
                        storageRef.Close();
                }
            }
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAStringListBase");
                return m_logger;
            }
        }
    }
}
