/*
 * Holds one scheduled update row as a business object whose values live in the base attribute
 * collection and are exposed through typed pass-through properties. Each getter casts the stored
 * attribute, and each setter goes through SetAttribute. Reads and writes to storage go through a
 * DAScheduledUpdate built on the context's storage. Deleting first clears the notification jobs
 * tied to the entity key and then runs the base delete. AddResult appends run results to the
 * UpdateResults list, filling in the elapsed time when it is missing.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Serialization;
using System;

namespace OBVATO.Core.DataObjects
{
    public class ScheduledUpdate : BusinessObject
    {
        #region Private Variables
        /// <summary>
        /// Left null until the Log property first asks for it.
        /// </summary>
        private Logger m_logger;
        #endregion

        #region Constructor

        /// <summary>
        /// Chains to the id constructor with an id of 0, passing the optional context through.
        /// </summary>
        public ScheduledUpdate(Context context = null) :
            this(0, context)
        {
        }

        public ScheduledUpdate(int internalId, Context context = null) :
            base(internalId, context)
        {
        }

        /// <summary>
        /// Builds the object from an attribute collection that is already populated, so no id is
        /// needed.
        /// </summary>
        public ScheduledUpdate(JCAttributeCollection attributes, Context context = null) :
            base(attributes, context)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Creates the logger on first access and reuses the cached instance after that.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.DataObjects.ScheduledUpdate");
                return m_logger;
            }
        }

        #region Attribute Pass-Through Properties

        public string EntityKey
        {
            get { return Attributes[ScheduledUpdateAttributes.EntityKey].CastTo<string>(); }
            set { SetAttribute(ScheduledUpdateAttributes.EntityKey, value); }
        }

        public string DestAppEnvKey
        {
            get { return Attributes[ScheduledUpdateAttributes.DestAppEnvKey].CastTo<string>(); }
            set { SetAttribute(ScheduledUpdateAttributes.DestAppEnvKey, value); }
        }

        public string UpdateBatchKey
        {
            get { return Attributes[ScheduledUpdateAttributes.UpdateBatchKey].CastTo<string>(); }
            set { SetAttribute(ScheduledUpdateAttributes.UpdateBatchKey, value); }
        }

        public TimeSpan StartHourUpdateWindow
        {
            get { return Attributes[ScheduledUpdateAttributes.StartHourUpdateWindow].CastTo<TimeSpan>(); }
            set { SetAttribute(ScheduledUpdateAttributes.StartHourUpdateWindow, value); }
        }

        public TimeSpan UpdateWindowLength
        {
            get { return Attributes[ScheduledUpdateAttributes.UpdateWindowLength].CastTo<TimeSpan>(); }
            set { SetAttribute(ScheduledUpdateAttributes.UpdateWindowLength, value); }
        }

        public long EntitySize
        {
            get { return Attributes[ScheduledUpdateAttributes.EntitySize].CastTo<long>(); }
            set { SetAttribute(ScheduledUpdateAttributes.EntitySize, value); }
        }

        public UpdateStates UpdateState
        {
            get { return Attributes[ScheduledUpdateAttributes.UpdateState].CastTo<UpdateStates>(); }
            set { SetAttribute(ScheduledUpdateAttributes.UpdateState, value); }
        }

        public string DependsOnUpdateBatchKey
        {
            get { return Attributes[ScheduledUpdateAttributes.DependsOnUpdateBatchKey].CastTo<string>(); }
            set { SetAttribute(ScheduledUpdateAttributes.DependsOnUpdateBatchKey, value); }
        }

        /// <summary>
        /// The list is stored as one attribute value; AddResult changes it in place instead of
        /// assigning a new list.
        /// </summary>
        public UpdateResultsMetadata UpdateResults
        {
            get { return Attributes[ScheduledUpdateAttributes.UpdateResults].CastTo<UpdateResultsMetadata>(); }
            set { SetAttribute(ScheduledUpdateAttributes.UpdateResults, value); }
        }

        #endregion Attribute Pass-Through Properties

        #endregion Properties

        #region Internal Overrides

        /// <summary>
        /// Builds a new data access object on each call, bound to the storage of the current
        /// context.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAScheduledUpdate(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public override Status DoDelete()
        {
            // Job cleanup needs an entity key; a null, empty or whitespace key skips it and goes
            // straight to the base delete.
            if (!string.IsNullOrWhiteSpace(EntityKey))
            {
                BTJobDef.DeleteUpdateSendNotificationJobs(EntityKey, Context);
            }

            // The base delete runs only after the notification jobs are removed, and its Status is
            // what the caller gets back.
            return base.DoDelete();
        }

        public void AddResult(UpdateResultMetadata result)
        {

            // On the first result the list is created and stored through the setter, so later
            // calls find it in place.
            if (UpdateResults == null)
            {
                UpdateResults = new UpdateResultsMetadata();
            }

            // Elapsed time is measured from the result's Timestamp, which defaults to its
            // construction time. For example, a result built at 10:00:00 and added at 10:00:05
            // gets a TimeTaken of 5 seconds. A value the caller already set is kept.
            if (!result.TimeTaken.HasValue)
            {
                result.TimeTaken = DateTime.Now - result.Timestamp;
            }

            UpdateResults.Add(result);

            // Adding to the list does not pass through SetAttribute, so the change is announced
            // here for listeners of UpdateResults.
            NotifyPropertyChanged("UpdateResults");
        }

        #endregion Internal Overrides
    }
}
