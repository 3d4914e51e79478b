using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleObjectLinkCollection : BusinessObjectCollection<RoleObjectLink>
    {
        public RoleObjectLinkCollection(Context context = null) : base(context)
        {
        }

        public RoleObjectLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<RoleObjectLink> InstanceCreator
        {
            get { return Singleton<RoleObjectLinkCreator>.Instance; }
        }

        /// <summary>
        /// A link read under a parent is on that parent's class.
        /// </summary>
        protected override void InitializeInstance(RoleObjectLink instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the links of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(RoleObjectLinkAttributes.ObjectClassId) + "=" + ComputeQueryValue(RoleObjectLinkAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The links take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (RoleObjectLink link in this)
                    link.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DARoleObjectLink(Context.Storage);
        }
    }
}
