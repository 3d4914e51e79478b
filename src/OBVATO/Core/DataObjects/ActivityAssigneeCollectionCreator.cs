using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityAssigneeCollectionCreator : Singleton<ActivityAssigneeCollectionCreator>, IBOCollectionCreator<ActivityAssigneeCollection>
    {
        /// <summary>
        /// The assignees of the parent activity, read at once unless the parent is new.
        /// </summary>
        public ActivityAssigneeCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ActivityAssigneeCollection collection = new ActivityAssigneeCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
