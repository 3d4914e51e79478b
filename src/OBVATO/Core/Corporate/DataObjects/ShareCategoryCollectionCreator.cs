using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareCategoryCollectionCreator : Singleton<ShareCategoryCollectionCreator>, IBOCollectionCreator<ShareCategoryCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public ShareCategoryCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ShareCategoryCollection collection = new ShareCategoryCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
