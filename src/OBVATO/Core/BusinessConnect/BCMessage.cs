using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

//! A common namespace for all BusinessConnect classes
namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Represents a BusinessConnect message
    /// </summary>
    public class BCMessage : BusinessObject
    {
        /// <summary>
        /// Creates an empty BusinessConnect message
        /// </summary>
        public BCMessage(Context context = null)
            : this(0, context) { }

        /// <summary>
        /// Creates a BusinessConnect message object from the underlying data store with specified
        /// InternalId
        /// </summary>
        /// <param name="internalId">InternalId of the BusinessConnect message</param>
        /// <param name="context"></param>
        public BCMessage(int internalId, Context context = null)
                : base(internalId, context)
        { }

        /// <summary>
        /// Creates a BusinessConnect message object from an attribute collection
        /// </summary>
        /// <param name="attributes">AttributesOf the BusinessConnect message</param>
        public BCMessage(JCAttributeCollection attributes, Context context = null)
                : base(attributes, context)
        { }

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger(typeof(BCMessage).FullName);
                return m_logger;
            }
        }

        /// <summary>
        /// Used internally
        /// </summary>
        /// <returns>a DABCMessage object</returns>
        internal override DataAccessBase GetDAInstance()
        {
            return new DABCMessage(Context.Storage);
        }

        /// <summary>
        /// Initializes the attribute collection of this BusinessConnect message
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
            // The base save runs first so that a new message has its Id before the index entry is
            // looked up by that Id.
            Status result = base.DoSave();

            // On any status other than Ok the index is left untouched and the failure status is
            // returned unchanged.
            if(result == Status.Ok)
            {
                // If no index entry exists for this Id, a fresh one with Id 0 is made. A first
                // save creates the entry, and later saves update it.
                IndexedObject<BCMessage> indexedItem = Singleton<IndexedBCMessageCreator>.Instance.Create(Id, Context) ??
                                       new IndexedBCMessage(0, Context);
                // Copies the just-saved state of this message into the index entry.
                indexedItem.SyncFrom(this);
            }

            return result;
        }

        public override Status DoDelete()
        {
            // The index is touched only after the stored message has actually been removed.
            Status result = base.DoDelete();

            if (result == Status.Ok)
            {
                // No entry is created on delete, so a message that was never indexed leaves
                // nothing to remove.
                IndexedObject<BCMessage> indexedItem = Singleton<IndexedBCMessageCreator>.Instance.Create(Id, Context);

                if (indexedItem != null)
                {
                    // Set before SyncFrom so the index entry receives the deletion rather than a
                    // live copy of the message.
                    IsDeleted = true;
                    indexedItem.SyncFrom(this);
                }
            }

            return result;
        }

        #region Public Properties

        /// <summary>
        /// Unique ID of the message assigned by BusinessConnect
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
        /// ID of the matter with which BusinessConnect is associated
        /// </summary>
        public int? MatterId
        {
            // Null means no matter is linked. SetNullableAttribute lets the link be cleared.
            get { return Attributes[BCMessageAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(BCMessageAttributes.MatterId, value); }
        }

        /// <summary>
        /// ID of the activity with which BusinessConnect is associated
        /// </summary>
        public int? ActivityId
        {
            get { return Attributes[BCMessageAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(BCMessageAttributes.ActivityId, value); }
        }

        /// <summary>
        /// Body details for the latest sync of this message from BusinessConnect
        /// </summary>
        public GetMessageInfoResponse BusinessConnectData
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectData].CastTo<GetMessageInfoResponse>(); }
            // Compared by reference. Assigning the same instance is skipped, while an equal but
            // different instance is still stored.
            set { if((object)value != Attributes[BusinessConnectAttributes.BusinessConnectData]) SetNullableAttribute(BusinessConnectAttributes.BusinessConnectData, value); }
        }
        private void BusinessConnectData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the change notification under the BusinessConnectData property name.
            NotifyPropertyChanged("BusinessConnectData");
        }

        #endregion
    }
}
