using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatParticipantCreator : Singleton<ChatParticipantCreator>, IBusinessObjectCreator<ChatParticipant>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ChatParticipant Create(int id, Context context)
        {
            ChatParticipant item = new ChatParticipant(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ChatParticipant Create(JCAttributeCollection attributes, Context context)
        {
            return new ChatParticipant(attributes, context);
        }
    }
}
