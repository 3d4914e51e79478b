using System;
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
    }
}
