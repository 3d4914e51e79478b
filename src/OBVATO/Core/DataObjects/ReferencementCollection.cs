using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The referrals of an object (a client or a matter: its class and id), or all of them.
    /// </summary>
    public class ReferencementCollection : BusinessObjectCollection<Referencement>
    {
        public ReferencementCollection(Context context = null) : base(context)
        {
        }

        public ReferencementCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Referencement> InstanceCreator
        {
            get { return Singleton<ReferencementCreator>.Instance; }
        }

        /// <summary>
        /// A referral added under an object belongs to its class.
        /// </summary>
        protected override void InitializeInstance(Referencement instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under an object, the referrals of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(ReferencementAttributes.ObjectClassId) + "=" + ComputeQueryValue(ReferencementAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The referrals take the class of the object as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (Referencement referencement in this)
                    referencement.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAReferencement(Context.Storage);
        }
    }
}
