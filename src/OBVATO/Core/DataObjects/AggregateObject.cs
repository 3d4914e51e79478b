/*
 * Base for objects whose values are loaded into an attribute collection by a data-access
 * aggregation that each subclass supplies. Load clears the current values and opens a storage
 * reference from the object's context. DoLoad then lets the worker fill the attributes for the
 * given criteria, and the reference is closed, with any exception turned into a Status. The worker
 * is created lazily. So is the attribute collection, which the worker builds unless one was passed
 * to the constructor.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataObjects
{
    public abstract class AggregateObject : JCBaseModel
    {
        #region Menbers
        JCAttributeCollection m_Attributes;
        DataAccessAggregation m_dataAccessInstance;
        Logger m_logger;
        #endregion

        #region DataMethodes
        /// <summary>
        /// Called on the first access to DataAccessInstance, unless a worker was set before that; a
        /// null result is asked for again on the next access.
        /// </summary>
        protected abstract DataAccessAggregation GetDAInstance();
        #endregion

        #region Constructor
        public AggregateObject(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// Uses the given attribute collection instead of one built by the worker. Passing null
        /// falls back to a built one on first access.
        /// </summary>
        public AggregateObject(JCAttributeCollection attributes, Context context)
        {
            Context = context;
            this.m_Attributes = attributes;
        }
        #endregion

        #region Public Methodes
        public Status Load(ICriteria criteria)
        {
            var result = Status.UnknownError;

            using (var methodLogger = LoggerHelper.CreateMethodLogger(Log, nameof(Load)))
            {
                var dbStorageRef = Context.Storage.NewReference();
                try
                {
                    // Values are cleared before the storage is opened, so a failed load does not
                    // keep values from an earlier load.
                    Attributes.ClearValues();
                    dbStorageRef.Open(true);
                    result = DoLoad(criteria);
                    dbStorageRef.Close();
                }
                catch (Exception e)
                {
                    // Close(e) decides the Status returned for the exception; the error is logged
                    // after it.
                    result = dbStorageRef.Close(e);
                    methodLogger.Error("an exception occurred when trying to Load Data. {0}", e.Message);
                }
            }

            return result;
        }
        #endregion

        #region Properties
        public Context Context { get; set; }

        /// <summary>
        /// The default passes the criteria and the attribute collection to the worker's Load and
        /// returns its Status; subclasses may override it.
        /// </summary>
        protected virtual Status DoLoad(ICriteria criteria)
        {
            return DataAccessInstance.Load(criteria, Attributes);
        }

        protected JCAttributeCollection Attributes
        {
            get 
            { 
                if (m_Attributes == null)
                {
                    m_Attributes = DataAccessInstance.BuildAttributeCollection();
                }
                return m_Attributes; 
            }
        }

        internal DataAccessAggregation DataAccessInstance
        {
            get { return m_dataAccessInstance ?? (m_dataAccessInstance = GetDAInstance()); }
            // Lets a worker be set from outside; once it is set to a non-null value, GetDAInstance
            // is no longer called.
            set { m_dataAccessInstance = value; }
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(C.AggregateObject)); }
        }
        #endregion
    }
}
