using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatCreator : Singleton<ChatCreator>, IBusinessObjectCreator<Chat>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Chat Create(int id, Context context)
        {
            Chat item = new Chat(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Chat Create(JCAttributeCollection attributes, Context context)
        {
            return new Chat(attributes, context);
        }
    }
}
