using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Data permissions; under a parent, the permissions on it (its class and id).
    /// </summary>
    public class DataPermissionCollection : BusinessObjectCollection<DataPermission>
    {
        public DataPermissionCollection(Context context = null) : base(context)
        {
        }

        public DataPermissionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<DataPermission> InstanceCreator
        {
            get { return Singleton<DataPermissionCreator>.Instance; }
        }

        /// <summary>
        /// A permission read under a parent is on that parent's class.
        /// </summary>
        protected override void InitializeInstance(DataPermission instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the permissions on its class
        /// only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(DataPermissionAttributes.ObjectClassId) + "=" + ComputeQueryValue(DataPermissionAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The permissions take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (DataPermission permission in this)
                    permission.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADataPermission(Context.Storage);
        }
    }
}
