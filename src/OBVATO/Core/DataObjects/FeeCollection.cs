using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Fees.
    /// </summary>
    public class FeeCollection : BusinessObjectCollection<Fee>
    {
        public FeeCollection(Context context = null) : base(context)
        {
        }

        public FeeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Fee> InstanceCreator
        {
            get { return Singleton<FeeCreator>.Instance; }
        }

        /// <summary>
        /// A fee added under an owner (an office, an employee, a client, a matter) belongs to its class.
        /// </summary>
        protected override void InitializeInstance(Fee instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under an owner, the fees of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(FeeAttributes.ObjectClassId) + "=" + ComputeQueryValue(FeeAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The fees take the class of their owner as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (Fee fee in this)
                    fee.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFee(Context.Storage);
        }
    }
}
