/*
 * Lists feature permissions, usually those of one role. Items are made through the
 * FeaturePermissionCreator singleton, and storage access goes through DAFeaturePermission on the
 * context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeaturePermissionCollection : BusinessObjectCollection<FeaturePermission>
    {
        public FeaturePermissionCollection(Context context = null) : base(context)
        {
        }

        public FeaturePermissionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FeaturePermission> InstanceCreator
        {
            get { return Singleton<FeaturePermissionCreator>.Instance; }
        }

        /// <summary>
        /// A permission read under its role belongs to it.
        /// </summary>
        protected override void InitializeInstance(FeaturePermission instance)
        {
            // Only a Role parent sets the id; under any other parent, items keep the RoleId they
            // had. For example, a collection under role 7 writes RoleId 7 into each item.
            if (Parent is Role)
                instance.RoleId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFeaturePermission(Context.Storage);
        }
    }
}
