using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Corporate.DataObjects
{
    [Obsolete("Use CorpoActorCollection instead.")]
    public class ShareholderCollection : BusinessObjectCollection<Shareholder>
    {
        public ShareholderCollection(Context context = null) : base(context)
        {
        }

        public ShareholderCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Shareholder> InstanceCreator
        {
            get { return ShareholderCreator.Instance; }
        }

        protected override void InitializeInstance(Shareholder instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareholder(Context.Storage);
        }

        private class ShareholderCreator : IBusinessObjectCreator<Shareholder>
        {
            internal static readonly ShareholderCreator Instance = new ShareholderCreator();

            public Shareholder Create(int id, Context context)
            {
                JCAttributeCollection attributes = new JCAttributeCollection();
                attributes[StandardAttributes.Id] = id;
                Shareholder item = new Shareholder(attributes, context);
                return item.Load() == Status.Success ? item : null;
            }

            public Shareholder Create(JCAttributeCollection attributes, Context context)
            {
                return new Shareholder(attributes, context);
            }
        }
    }
}
