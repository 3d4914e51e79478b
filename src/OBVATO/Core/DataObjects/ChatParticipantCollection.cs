/*
 * Lists the participants of a chat, building items through the ChatParticipantCreator singleton
 * and reaching storage through DAChatParticipant. Under a Chat parent, each new participant gets
 * that chat's id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatParticipantCollection : BusinessObjectCollection<ChatParticipant>
    {
        public ChatParticipantCollection(Context context = null) : base(context)
        {
        }

        public ChatParticipantCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ChatParticipant> InstanceCreator
        {
            get { return Singleton<ChatParticipantCreator>.Instance; }
        }

        protected override void InitializeInstance(ChatParticipant instance)
        {
            // With no parent, or a parent of another type, the participant's ChatId is left as it
            // is.
            if (Parent is Chat)
                instance.ChatId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAChatParticipant(Context.Storage);
        }
    }
}
