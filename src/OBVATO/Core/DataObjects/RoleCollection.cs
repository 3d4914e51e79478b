/*
 * Holds Role items, standing alone or under a parent. The base collection makes them through the
 * shared RoleCreator and reads them through DARole on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleCollection : BusinessObjectCollection<Role>
    {
        public RoleCollection(Context context = null) : base(context)
        {
        }

        public RoleCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Role> InstanceCreator
        {
            get { return Singleton<RoleCreator>.Instance; }
        }

        /// <summary>
        /// Items read by the collection get no further setup.
        /// </summary>
        protected override void InitializeInstance(Role instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object.
            return new DARole(Context.Storage);
        }
    }
}
