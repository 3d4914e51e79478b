using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatRecipientCreator : Singleton<ChatRecipientCreator>, IBusinessObjectCreator<ChatRecipient>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ChatRecipient Create(int id, Context context)
        {
            ChatRecipient item = new ChatRecipient(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ChatRecipient Create(JCAttributeCollection attributes, Context context)
        {
            return new ChatRecipient(attributes, context);
        }
    }
}
