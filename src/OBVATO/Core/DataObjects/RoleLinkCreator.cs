using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleLinkCreator : Singleton<RoleLinkCreator>, IBusinessObjectCreator<RoleLink>
    {
        /// <summary>
        /// The profile link read by id; null when it cannot be read.
        /// </summary>
        public RoleLink Create(int id, Context context)
        {
            RoleLink link = new RoleLink(id, context);
            return link.Load() == Status.Success ? link : null;
        }

        public RoleLink Create(JCAttributeCollection attributes, Context context)
        {
            return new RoleLink(attributes, context);
        }
    }
}
