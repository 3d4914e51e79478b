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

        protected override void InitializeInstance(Fee instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFee(Context.Storage);
        }
    }
}
