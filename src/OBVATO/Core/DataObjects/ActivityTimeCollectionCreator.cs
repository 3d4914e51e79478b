using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityTimeCollectionCreator : Singleton<ActivityTimeCollectionCreator>, IBOCollectionCreator<ActivityTimeCollection>
    {
        /// <summary>
        /// The time entries of the parent activity, read at once unless the parent is new.
        /// </summary>
        public ActivityTimeCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ActivityTimeCollection collection = new ActivityTimeCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
