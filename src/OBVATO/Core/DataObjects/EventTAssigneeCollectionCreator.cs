using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventTAssigneeCollectionCreator : Singleton<EventTAssigneeCollectionCreator>, IBOCollectionCreator<EventTAssigneeCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public EventTAssigneeCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            EventTAssigneeCollection collection = new EventTAssigneeCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
