using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The guides of an object (its class and id), or all of them.
    /// </summary>
    public class GuideCollection : BusinessObjectCollection<Guide>
    {
        public GuideCollection(Context context = null) : base(context)
        {
        }

        public GuideCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Guide> InstanceCreator
        {
            get { return Singleton<GuideCreator>.Instance; }
        }

        /// <summary>
        /// A guide added under an object belongs to its class.
        /// </summary>
        protected override void InitializeInstance(Guide instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under an object, the guides of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(GuideAttributes.ObjectClassId) + "=" + ComputeQueryValue(GuideAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The guides take the class of the object as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (Guide guide in this)
                    guide.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAGuide(Context.Storage);
        }
    }
}
