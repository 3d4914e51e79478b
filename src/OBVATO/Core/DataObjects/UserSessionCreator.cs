using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserSessionCreator : Singleton<UserSessionCreator>, IBusinessObjectCreator<UserSession>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public UserSession Create(int id, Context context)
        {
            UserSession item = new UserSession(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public UserSession Create(JCAttributeCollection attributes, Context context)
        {
            return new UserSession(attributes, context);
        }
    }
}
