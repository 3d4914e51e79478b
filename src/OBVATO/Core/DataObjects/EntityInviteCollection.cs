/*
 * Holds invitations, created through the invite creator and stored with DAEntityInvite. When read
 * under a matter, each item is given that matter object directly.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EntityInviteCollection : BusinessObjectCollection<EntityInvite>
    {
        public EntityInviteCollection(Context context = null) : base(context)
        {
        }

        public EntityInviteCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<EntityInvite> InstanceCreator
        {
            get { return Singleton<EntityInviteCreator>.Instance; }
        }

        /// <summary>
        /// An invitation read under a matter is that matter's.
        /// </summary>
        protected override void InitializeInstance(EntityInvite instance)
        {
            // Under a parent of any other type, the item's matter is left to be read lazily from
            // its MatterId.
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEntityInvite(Context.Storage);
        }
    }
}
