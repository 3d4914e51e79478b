using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectPropertyCollection : BusinessObjectCollection<BusinessObjectProperty>
    {
        public BusinessObjectPropertyCollection(Context context = null) : base(context)
        {
        }

        public BusinessObjectPropertyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<BusinessObjectProperty> InstanceCreator
        {
            get { return Singleton<BusinessObjectPropertyCreator>.Instance; }
        }

        /// <summary>
        /// A property read under a parent is of that parent's class.
        /// </summary>
        protected override void InitializeInstance(BusinessObjectProperty instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the properties of its class
        /// only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(BusinessObjectPropertyAttributes.ObjectClassId) + "=" + ComputeQueryValue(BusinessObjectPropertyAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The properties take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (BusinessObjectProperty property in this)
                    property.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DABusinessObjectProperty(Context.Storage);
        }
    }
}
