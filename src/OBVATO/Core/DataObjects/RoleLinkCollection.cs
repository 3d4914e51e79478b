using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Profiles held; under a login, its own.
    /// </summary>
    public class RoleLinkCollection : BusinessObjectCollection<RoleLink>
    {
        public RoleLinkCollection(Context context = null) : base(context)
        {
        }

        public RoleLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<RoleLink> InstanceCreator
        {
            get { return Singleton<RoleLinkCreator>.Instance; }
        }

        /// <summary>
        /// A link read under a login belongs to it.
        /// </summary>
        protected override void InitializeInstance(RoleLink instance)
        {
            if (Parent is UserLogin)
                instance.UserLoginId = Parent.Id;
        }

        /// <summary>
        /// Adds links to the profiles of the source's links (not deleted): the owner of this
        /// collection then holds the same profiles.
        /// </summary>
        public void CopyFrom(RoleLinkCollection source)
        {
            foreach (RoleLink link in source.Where(x => !x.IsDeleted).ToList())
            {
                RoleLink copy = new RoleLink(Context);
                copy.RoleId = link.RoleId;
                if (Parent is UserLogin)
                    copy.UserLoginId = Parent.Id;
                Add(copy);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DARoleLink(Context.Storage);
        }
    }
}
