using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

//! A common namespace for all BusinessConnect classes
namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// BusinessConnect SyncInfo objects are used to provide synchronization for BusinessConnect objects
    /// accross a number of BusinessConnect accounts.
    /// </summary>
    public class BCSyncInfo : BusinessObject
    {
        /// <summary>
        /// Save this item. Will assign an Id for new items.
        /// </summary>
        /// <returns></returns>
        public override Status DoSave()
        {
            // Unlike messages and calls, sync info keeps no search index entry, so saving is only
            // the base store write.
            return base.DoSave();
        }

        /// <summary>
        /// Creates an empty BusinessConnect SyncInfo
        /// </summary>
        public BCSyncInfo(Context context = null)
            : this(0, context) { }

        /// <summary>
        /// Creates a BusinessConnect SyncInfo object from the underlying data store with specified
        /// InternalId
        /// </summary>
        /// <param name="internalId">InternalId of the BusinessConnect SyncInfo</param>
        /// <param name="context"></param>
        public BCSyncInfo(int internalId, Context context = null)
                : base(internalId, context)
        { }

        /// <summary>
        /// Creates a BusinessConnect SyncInfo object from an attribute collection
        /// </summary>
        /// <param name="attributes">AttributesOf the BusinessConnect SyncInfo object</param>
        public BCSyncInfo(JCAttributeCollection attributes, Context context = null)
                : base(attributes, context)
        { }

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                // The logger is looked up on first use and then reused for the life of this
                // object.
                if (m_logger == null)
                    m_logger = Logger.GetLogger(typeof(BCSyncInfo).FullName);
                return m_logger;
            }
        }

        #region Internal code

        /// <summary>
        /// Used internally
        /// </summary>
        /// <returns>a DABCSyncInfo object</returns>
        internal override DataAccessBase GetDAInstance()
        {
            // Each call returns a new data access object bound to the storage of this item's
            // context.
            return new DABCSyncInfo(Context.Storage);
        }

        /// <summary>
        /// Initializes the attribute collection of this BusinessConnect SyncInfo
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// ID of the BusinessConnect Account in BusinessConnect
        /// </summary>
        public string BusinessConnectAccountId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectAccountId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectAccountId, value); }
        }

        /// <summary>
        /// Optional Extension ID in BusinessConnect
        /// </summary>
        public string BusinessConnectExtensionId
        {
            // The extension is optional, so a record may hold only an account ID and leave this
            // empty.
            get { return Attributes[BusinessConnectAttributes.BusinessConnectExtensionId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectExtensionId, value); }
        }

        /// <summary>
        /// ID for the class corresponding to the object being synchronized. 
        /// See BCObjectClass for enumeration of valid values
        /// </summary>
        public int ObjectClassId
        {
            // Stored as a plain int. Valid values come from BCObjectClass, and nothing here checks
            // the range.
            get { return Attributes[BCSyncInfoAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(BCSyncInfoAttributes.ObjectClassId, value); }
        }

        /// <summary>
        /// Token from BusinessConnect identifying the current instance of sync info for the account
        /// </summary>
        public string SyncToken
        {
            // The token is opaque here. It is stored and returned as given, without being parsed
            // or checked.
            get { return Attributes[BCSyncInfoAttributes.SyncToken].CastTo<string>(); }
            set { SetAttribute(BCSyncInfoAttributes.SyncToken, value); }
        }

        /// <summary>
        /// Time of the last sync iteration
        /// </summary>
        public DateTime? SyncTime
        {
            // SetNullableAttribute lets null clear the time, leaving the record with no recorded
            // sync iteration.
            get { return Attributes[BCSyncInfoAttributes.SyncTime].CastTo<DateTime?>(); }
            set { SetNullableAttribute(BCSyncInfoAttributes.SyncTime, value); }
        }
        #endregion
    }
}
