using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleObjectLinkCreator : Singleton<RoleObjectLinkCreator>, IBusinessObjectCreator<RoleObjectLink>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public RoleObjectLink Create(int id, Context context)
        {
            RoleObjectLink item = new RoleObjectLink(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public RoleObjectLink Create(JCAttributeCollection attributes, Context context)
        {
            return new RoleObjectLink(attributes, context);
        }
    }
}
