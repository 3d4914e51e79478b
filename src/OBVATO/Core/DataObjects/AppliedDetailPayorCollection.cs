using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The payors' parts of applied details; under an applied detail, its parts.
    /// </summary>
    public class AppliedDetailPayorCollection : BusinessObjectCollection<AppliedDetailPayor>
    {
        public AppliedDetailPayorCollection(Context context = null) : base(context)
        {
        }

        public AppliedDetailPayorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<AppliedDetailPayor> InstanceCreator
        {
            get { return Singleton<AppliedDetailPayorCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(AppliedDetailPayor instance)
        {
            if (Parent is AppliedDetail)
                instance.AppliedDetailRef = (AppliedDetail)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAppliedDetailPayor(Context.Storage);
        }
    }
}
