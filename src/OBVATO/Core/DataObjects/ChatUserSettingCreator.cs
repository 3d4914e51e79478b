using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ChatUserSettingCreator : Singleton<ChatUserSettingCreator>, IBusinessObjectCreator<ChatUserSetting>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ChatUserSetting Create(int id, Context context)
        {
            ChatUserSetting item = new ChatUserSetting(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ChatUserSetting Create(JCAttributeCollection attributes, Context context)
        {
            return new ChatUserSetting(attributes, context);
        }
    }
}
