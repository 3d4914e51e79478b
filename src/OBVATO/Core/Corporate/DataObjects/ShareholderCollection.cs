/*
 * Holds the obsolete Shareholder objects, made through the ShareholderCreator singleton and stored
 * through DAShareholder. When the parent is a corporation, each new member is tied to it.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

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
            get { return Singleton<ShareholderCreator>.Instance; }
        }

        protected override void InitializeInstance(Shareholder instance)
        {
            // Only a CorporationInfo parent sets Corporate; under any other parent the instance
            // keeps the corporation it already has.
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareholder(Context.Storage);
        }
    }
}
