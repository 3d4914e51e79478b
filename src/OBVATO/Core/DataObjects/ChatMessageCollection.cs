/*
 * Holds a list of chat messages. It names the ChatMessageCreator singleton that builds each item
 * and the DAChatMessage access object on the context's storage, and it stamps each new item with
 * the parent chat's id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatMessageCollection : BusinessObjectCollection<ChatMessage>
    {
        public ChatMessageCollection(Context context = null) : base(context)
        {
        }

        public ChatMessageCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ChatMessage> InstanceCreator
        {
            get { return Singleton<ChatMessageCreator>.Instance; }
        }

        protected override void InitializeInstance(ChatMessage instance)
        {
            // Only a Chat parent supplies an id. With no parent, or a parent of another type, the
            // message's ChatId is left as it is.
            if (Parent is Chat)
                instance.ChatId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAChatMessage(Context.Storage);
        }
    }
}
