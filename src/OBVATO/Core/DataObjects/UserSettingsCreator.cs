using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserSettingsCreator : Singleton<UserSettingsCreator>, IBusinessObjectCreator<UserSettings>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public UserSettings Create(int id, Context context)
        {
            UserSettings item = new UserSettings(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public UserSettings Create(JCAttributeCollection attributes, Context context)
        {
            return new UserSettings(attributes, context);
        }
    }
}
