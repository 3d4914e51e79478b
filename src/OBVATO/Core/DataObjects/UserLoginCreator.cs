using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserLoginCreator : Singleton<UserLoginCreator>, IBusinessObjectCreator<UserLogin>
    {
        /// <summary>
        /// The login read by id; null when it cannot be read.
        /// </summary>
        public UserLogin Create(int id, Context context)
        {
            UserLogin userLogin = new UserLogin(id, context);
            return userLogin.Load() == Status.Success ? userLogin : null;
        }

        public UserLogin Create(JCAttributeCollection attributes, Context context)
        {
            return new UserLogin(attributes, context);
        }
    }
}
