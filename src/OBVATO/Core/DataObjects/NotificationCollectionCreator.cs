using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NotificationCollectionCreator : Singleton<NotificationCollectionCreator>, IBOCollectionCreator<NotificationCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public NotificationCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            NotificationCollection collection = new NotificationCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
