using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Fees imposed on matters.
    /// </summary>
    public class FeeImpositionCollection : BusinessObjectCollection<FeeImposition>
    {
        public FeeImpositionCollection(Context context = null) : base(context)
        {
        }

        public FeeImpositionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FeeImposition> InstanceCreator
        {
            get { return Singleton<FeeImpositionCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(FeeImposition instance)
        {
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFeeImposition(Context.Storage);
        }
    }
}
