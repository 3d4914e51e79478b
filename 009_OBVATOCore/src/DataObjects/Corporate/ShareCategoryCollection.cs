using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareCategoryCollection : BusinessObjectCollection<ShareCategory>
    {
        public ShareCategoryCollection(Context context = null) : base(context)
        {
        }

        public ShareCategoryCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ShareCategory> InstanceCreator
        {
            get { return Singleton<ShareCategoryCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ShareCategory instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareCategory(Context.Storage);
        }
    }
}
