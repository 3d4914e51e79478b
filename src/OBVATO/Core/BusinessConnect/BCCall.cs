using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.ComponentModel;
using System.Linq;

//! A common namespace for all BusinessConnect classes
namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Represents a BusinessConnect call (regarded as a message in the application)
    /// </summary>
    public class BCCall : BusinessObject
    {
        /// <summary>
        /// Creates an empty BusinessConnect call
        /// </summary>
        public BCCall(Context context = null)
            : this(0, context) { }

        /// <summary>
        /// Creates a BusinessConnect call object from the underlying data store with specified
        /// InternalId
        /// </summary>
        /// <param name="internalId">InternalId of the BusinessConnect call</param>
        /// <param name="context"></param>
        public BCCall(int internalId, Context context = null)
                : base(internalId, context)
        { }

        /// <summary>
        /// Creates a BusinessConnect call object from an attribute collection
        /// </summary>
        /// <param name="attributes">AttributesOf the BusinessConnect call</param>
        public BCCall(JCAttributeCollection attributes, Context context = null)
                : base(attributes, context)
        { }

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger(typeof(BCCall).FullName);
                return m_logger;
            }
        }

        /// <summary>
        /// Used internally
        /// </summary>
        /// <returns>a DABCCall object</returns>
        internal override DataAccessBase GetDAInstance()
        {
            return new DABCCall(Context.Storage);
        }

        /// <summary>
        /// Initializes the attribute collection of this BusinessConnect call
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Save this item. Will assign an Id for new items, and update existing.
        /// Additionally creates or updates the corresponding index entries for this item.
        /// </summary>
        /// <returns></returns>
        public override Status DoSave()
        {
            // The base save must come first. A new call only gets its Id there, and the index
            // lookup below depends on that Id.
            Status result = base.DoSave();

            // A failed save returns its status without creating or changing any index entry.
            if (result == Status.Ok)
            {
                // A missing index entry is replaced by a new one with Id 0. The first successful
                // save therefore adds the call to the index, and later saves refresh it.
                IndexedObject<BCCall> indexedItem = Singleton<IndexedBCCallCreator>.Instance.Create(Id, Context) ??
                                       new IndexedBCCall(0, Context);
                // Pushes the saved state of this call, including its matter and activity links,
                // into the index entry.
                indexedItem.SyncFrom(this);
            }

            return result;
        }

        public override Status DoDelete()
        {
            // The index follows the store, so it is updated only when the base delete reports Ok.
            Status result = base.DoDelete();

            if (result == Status.Ok)
            {
                // Only an existing entry is updated. A call that was never indexed gets no entry
                // on delete.
                IndexedObject<BCCall> indexedItem = Singleton<IndexedBCCallCreator>.Instance.Create(Id, Context);

                if (indexedItem != null)
                {
                    // The flag must be set before SyncFrom, otherwise the index entry would
                    // receive the call as still present.
                    IsDeleted = true;
                    indexedItem.SyncFrom(this);
                }
            }

            return result;
        }

        #region Public Properties

        /// <summary>
        /// Unique ID of the call assigned by BusinessConnect
        /// </summary>
        public string BusinessConnectId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectId, value); }
        }

        /// <summary>
        /// ID of the Account in BusinessConnect
        /// </summary>
        public string BusinessConnectAccountId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectAccountId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectAccountId, value); }
        }

        /// <summary>
        /// IDs of any account extensions in BusinessConnect
        /// </summary>
        public string[] BusinessConnectExtensionIds
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectExtensionIds].CastTo<string[]>(); }
            set { SetNullableAttribute(BusinessConnectAttributes.BusinessConnectExtensionIds, value); }
        }

        /// <summary>
        /// ID of the call session
        /// </summary>
        public string SessionId
        {
            // Held separately from BusinessConnectId and stored under the call's own attribute
            // set.
            get { return Attributes[BCCallAttributes.SessionId].CastTo<string>(); }
            set { SetAttribute(BCCallAttributes.SessionId, value); }
        }

        /// <summary>
        /// ID of the matter with which BusinessConnect is associated
        /// </summary>
        public int? MatterId
        {
            // Null means the call is not linked to a matter. A null assignment clears the link.
            get { return Attributes[BCCallAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(BCCallAttributes.MatterId, value); }
        }

        /// <summary>
        /// ID of the activity with which BusinessConnect is associated
        /// </summary>
        public int? ActivityId
        {
            get { return Attributes[BCCallAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(BCCallAttributes.ActivityId, value); }
        }

        /// <summary>
        /// Body details for the latest sync of this call from BusinessConnect
        /// </summary>
        public CallLogRecord BusinessConnectData
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectData].CastTo<CallLogRecord>(); }
            // The check is by reference only. The same instance is not re-stored, but a new record
            // with identical content is.
            set { if ((object)value != Attributes[BusinessConnectAttributes.BusinessConnectData]) SetNullableAttribute(BusinessConnectAttributes.BusinessConnectData, value); }
        }
        private void BusinessConnectData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the change under the BusinessConnectData property name for listeners of
            // this call.
            NotifyPropertyChanged("BusinessConnectData");
        }

        #endregion
    }
}
