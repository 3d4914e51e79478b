/*
 * Lists chat recipients, building them through the ChatRecipientCreator singleton and reaching
 * storage through DAChatRecipient. Under a ChatMessage parent, new items take that message's id.
 * It can also load the recipients still unread within a time window by building a criteria list
 * that the inherited Load runs.
 */
using System;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatRecipientCollection : BusinessObjectCollection<ChatRecipient>
    {
        public ChatRecipientCollection(Context context = null) : base(context)
        {
        }

        public ChatRecipientCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ChatRecipient> InstanceCreator
        {
            get { return Singleton<ChatRecipientCreator>.Instance; }
        }

        protected override void InitializeInstance(ChatRecipient instance)
        {
            if (Parent is ChatMessage)
                instance.ChatMessageId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAChatRecipient(Context.Storage);
        }

        /// <summary>
        /// Loads the recipients who have not read their message yet, for the messages written at
        /// least delayInMinutes ago and at most maxDelayInMinutes ago (no bound when null).
        /// </summary>
        public Status LoadUnreadChatRecipients(int? delayInMinutes, int? maxDelayInMinutes)
        {
            // The clock is read once, so both bounds come from the same instant.
            DateTime now = DateTime.Now;
            Criteria criteria = new Criteria();
            // This criterion is always present, so only rows whose ReadOn is null match. Both time
            // bounds below apply to the recipient row's own CreatedOn tracking attribute.
            criteria.Add(new Criterion(BusinessEntity.ChatRecipient, ChatRecipientAttributes.ReadOn, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            // Example at 12:00 with delay 5 and max 60: CreatedOn must lie between 11:00 and
            // 11:55. If delay exceeds max, the two bounds cannot both hold and no row matches.
            if (delayInMinutes.HasValue)
                criteria.Add(new Criterion(BusinessEntity.ChatRecipient, TrackingAttributes.CreatedOn, now.AddMinutes(-delayInMinutes.Value), Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            if (maxDelayInMinutes.HasValue)
                criteria.Add(new Criterion(BusinessEntity.ChatRecipient, TrackingAttributes.CreatedOn, now.AddMinutes(-maxDelayInMinutes.Value), Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
            return Load(criteria);
        }
    }
}
