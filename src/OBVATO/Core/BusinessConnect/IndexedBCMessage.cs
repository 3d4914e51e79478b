/*
 * Keeps a searchable index row in step with a BCMessage. SyncFrom copies the message's
 * identifiers, matter and activity ids and message details into attributes, adds From, the joined
 * To list and Subject as search parts, then saves; when the message is marked deleted it deletes
 * the row instead. DoSave and DoDelete queue a DataObjectNotifier change event through
 * Context.Storage.AddOnCommit, but only in Regular context mode. All properties store their values
 * in the inherited Attributes collection.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessConnect.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCMessage : IndexedObject<BCMessage>
    {
        /// <summary>
        /// Passed to the IndexedObject base by each constructor; one more than IndexedBCCall's 2.
        /// </summary>
        private const int c_NumberOfPredeterminesColumns = 3;
        private Logger m_logger;

        /// <summary>
        /// Id 0 marks an unstored record; IndexedBCMessageCreator loads only ids above 0.
        /// </summary>
        public IndexedBCMessage(Context context = null)
            : this(0, context)
        {
        }

        public IndexedBCMessage(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminesColumns, context)
        {
        }

        public IndexedBCMessage(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminesColumns, context)
        {
        }

        /// <summary>
        /// Sets every attribute first, then builds and finalizes the search parts from the new
        /// From, To and Subject values before saving, so the saved row carries current search data.
        /// </summary>
        public override void SyncFrom(BCMessage message)
        {
            if(message.IsDeleted)
            {
                // Id 0 means the message has no index row; in both cases the method returns before
                // saving.
                if(message.Id != 0)
                    Delete();

                return;
            }

            Id = message.Id;
            BusinessConnectId = message.BusinessConnectId;
            BusinessConnectAccountId = message.BusinessConnectAccountId;
            BusinessConnectExtensionIds = message.BusinessConnectExtensionIds;
            MatterId = message.MatterId;
            ActivityId = message.ActivityId;
            // Without message data, availability, creation time, direction, parties, statuses,
            // subject, type and attachment flag keep their earlier values.
            GetMessageInfoResponse messageData = message.BusinessConnectData;

            if(messageData != null)
            {
                Availability = messageData.Availability;
                CreationTime = messageData.CreationTime;
                Direction = messageData.Direction;
                
                if(messageData.From != null)
                {
                    From = messageData.From.PhoneNumber;
                }
                // Recipients are joined with a comma and a space, so numbers A and B become "A,
                // B"; a null or empty list leaves To unchanged.
                if(messageData.To != null && messageData.To.Any())
                {
                    To = string.Join(", ", messageData.To.Select(x => x.PhoneNumber));
                }

                MessageStatus = messageData.MessageStatus;
                Priority = messageData.Priority;
                ReadStatus = messageData.ReadStatus;
                Subject = messageData.Subject;
                Type = messageData.Type;
                // False when Attachments is null or empty, true when it has at least one entry.
                HasAttachments = messageData.Attachments != null && messageData.Attachments.Any();
            }

            AddSearchParts();
            FinalizeSearchParts();
            Save();
        }

        /// <summary>
        /// wasNew is read before base.DoSave, so the event queued for commit reports the state
        /// before the save; other context modes queue nothing.
        /// </summary>
        public override Status DoSave()
        {
            if(Context.Mode == ContextMode.Regular)
            {
                bool wasNew = IsNew;

                Context.Storage.AddOnCommit(() =>
                {
                    DataObjectNotifier.RaiseDataObjectChanged(null, new DataObjectChangedEventArgs(this, wasNew));
                });
            }

            return base.DoSave();
        }

        /// <summary>
        /// Queues the event only when the delete returned Ok in Regular mode; IsNew is read when
        /// the callback runs, not now.
        /// </summary>
        public override Status DoDelete()
        {
            Status result = base.DoDelete();

            if(Context.Mode == ContextMode.Regular && result == Status.Ok)
            {
                Context.Storage.AddOnCommit(() =>
                {
                    DataObjectNotifier.RaiseDataObjectChanged(null, new DataObjectChangedEventArgs(this, IsNew));
                });
            }

            return result;
        }

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessConnect.IndexedBCMessage");

                return m_logger;
            }
        }

        /// <summary>
        /// Builds a fresh DAIndexedBCMessage over the context storage on each call.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedBCMessage(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The BCMessageCreator singleton supplies the source BCMessage objects to the base.
        /// </summary>
        protected override IBusinessObjectCreator<BCMessage> InstanceCreator
        {
            get { return Singleton<BCMessageCreator>.Instance; }
        }

        #region BusinessConnect attributes

        /// <summary>
        /// Getters cast with CastTo; setters pass the property name and use SetNullableAttribute
        /// for nullable and array values. The BusinessConnect ids share the
        /// BusinessConnectAttributes keys, and the others use IndexedBCMessageAttributes.
        /// </summary>
        public string BusinessConnectId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectId, value, "BusinessConnectId"); }
        }

        public string BusinessConnectAccountId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectAccountId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectAccountId, value, "BusinessConnectAccountId"); }
        }

        public string[] BusinessConnectExtensionIds
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectExtensionIds].CastTo<string[]>(); }
            set { SetNullableAttribute(BusinessConnectAttributes.BusinessConnectExtensionIds, value, "BusinessConnectExtensionIds"); }
        }

        public int? MatterId
        {
            get { return Attributes[IndexedBCMessageAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.MatterId, value, "MatterId"); }
        }

        public int? ActivityId
        {
            get { return Attributes[IndexedBCMessageAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.ActivityId, value, "ActivityId"); }
        }

        public MessageAvailability? Availability
        {
            get { return Attributes[IndexedBCMessageAttributes.Availability].CastTo<MessageAvailability?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.Availability, value, "Availability"); }
        }

        public DateTime? CreationTime
        {
            get { return Attributes[IndexedBCMessageAttributes.CreationTime].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.CreationTime, value, "CreationTime"); }
        }

        public Direction? Direction
        {
            get { return Attributes[IndexedBCMessageAttributes.Direction].CastTo<Direction?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.Direction, value, "Direction"); }
        }

        public string From
        {
            get { return Attributes[IndexedBCMessageAttributes.From].CastTo<string>(); }
            set { SetAttribute(IndexedBCMessageAttributes.From, value, "From"); }
        }

        public MessageStatus? MessageStatus
        {
            get { return Attributes[IndexedBCMessageAttributes.MessageStatus].CastTo<MessageStatus?>(); }
            set { SetAttribute(IndexedBCMessageAttributes.MessageStatus, value, "MessageStatus"); }
        }

        public MessagePriority? Priority
        {
            get { return Attributes[IndexedBCMessageAttributes.Priority].CastTo<MessagePriority?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.Priority, value, "Priority"); }
        }

        public MessageReadStatus? ReadStatus
        {
            get { return Attributes[IndexedBCMessageAttributes.ReadStatus].CastTo<MessageReadStatus?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.ReadStatus, value, "ReadStatus"); }
        }

        public string Subject
        {
            get { return Attributes[IndexedBCMessageAttributes.Subject].CastTo<string>(); }
            set { SetAttribute(IndexedBCMessageAttributes.Subject, value, "Subject"); }
        }

        public string To
        {
            get { return Attributes[IndexedBCMessageAttributes.To].CastTo<string>(); }
            set { SetAttribute(IndexedBCMessageAttributes.To, value, "To"); }
        }

        public MessageType? Type
        {
            get { return Attributes[IndexedBCMessageAttributes.Type].CastTo<MessageType?>(); }
            set { SetNullableAttribute(IndexedBCMessageAttributes.Type, value, "Type"); }
        }

        /// <summary>
        /// Stored as a plain bool; IndexedBCMessageFilters offers it as a yes/no filter on the same
        /// attribute key.
        /// </summary>
        public bool HasAttachments
        {
            get { return Attributes[IndexedBCMessageAttributes.HasAttachments].CastTo<bool>(); }
            set { SetAttribute(IndexedBCMessageAttributes.HasAttachments, value, "HasAttachments"); }
        }

        #endregion

        /// <summary>
        /// Subject is searchable here, in addition to From and the joined To string.
        /// </summary>
        private void AddSearchParts()
        {
            AddToSearchParts(From, true);
            AddToSearchParts(To, true);
            AddToSearchParts(Subject, true);
        }
    }
}
