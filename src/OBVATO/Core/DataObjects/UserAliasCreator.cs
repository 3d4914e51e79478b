using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserAliasCreator : Singleton<UserAliasCreator>, IBusinessObjectCreator<UserAlias>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public UserAlias Create(int id, Context context)
        {
            UserAlias item = new UserAlias(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public UserAlias Create(JCAttributeCollection attributes, Context context)
        {
            return new UserAlias(attributes, context);
        }
    }
}
