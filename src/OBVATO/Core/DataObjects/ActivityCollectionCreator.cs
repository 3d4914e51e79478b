using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityCollectionCreator : Singleton<ActivityCollectionCreator>, IBOCollectionCreator<ActivityCollection>
    {
        /// <summary>
        /// The activities of the parent (the children of an activity, the activities of a planning), read at once unless the parent is new.
        /// </summary>
        public ActivityCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ActivityCollection collection = new ActivityCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
