using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityCodeMappingItemCollectionCreator : Singleton<ActivityCodeMappingItemCollectionCreator>, IBOCollectionCreator<ActivityCodeMappingItemCollection>
    {
        /// <summary>
        /// The items of the parent mapping, read at once unless the parent is new.
        /// </summary>
        public ActivityCodeMappingItemCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ActivityCodeMappingItemCollection collection = new ActivityCodeMappingItemCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
