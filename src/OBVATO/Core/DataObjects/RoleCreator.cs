using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleCreator : Singleton<RoleCreator>, IBusinessObjectCreator<Role>
    {
        /// <summary>
        /// The profile read by id; null when it cannot be read.
        /// </summary>
        public Role Create(int id, Context context)
        {
            Role role = new Role(id, context);
            return role.Load() == Status.Success ? role : null;
        }

        public Role Create(JCAttributeCollection attributes, Context context)
        {
            return new Role(attributes, context);
        }
    }
}
