using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventTemplateCollectionCreator : Singleton<EventTemplateCollectionCreator>, IBOCollectionCreator<EventTemplateCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public EventTemplateCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            EventTemplateCollection collection = new EventTemplateCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
