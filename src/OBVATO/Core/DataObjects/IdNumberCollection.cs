using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Identification numbers; under a parent, those of it (its class and id).
    /// </summary>
    public class IdNumberCollection : BusinessObjectCollection<IdNumber>
    {
        public IdNumberCollection(Context context = null) : base(context)
        {
        }

        public IdNumberCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<IdNumber> InstanceCreator
        {
            get { return Singleton<IdNumberCreator>.Instance; }
        }

        /// <summary>
        /// A number read under a parent belongs to that parent's class.
        /// </summary>
        protected override void InitializeInstance(IdNumber instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the numbers of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(IdNumberAttributes.ObjectClassId) + "=" + ComputeQueryValue(IdNumberAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The numbers take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (IdNumber number in this)
                    number.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIdNumber(Context.Storage);
        }
    }
}
