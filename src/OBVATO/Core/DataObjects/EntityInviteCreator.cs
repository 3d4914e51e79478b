using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EntityInviteCreator : Singleton<EntityInviteCreator>, IBusinessObjectCreator<EntityInvite>
    {
        /// <summary>
        /// The invitation read by id; null when it cannot be read.
        /// </summary>
        public EntityInvite Create(int id, Context context)
        {
            EntityInvite item = new EntityInvite(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public EntityInvite Create(JCAttributeCollection attributes, Context context)
        {
            return new EntityInvite(attributes, context);
        }
    }
}
