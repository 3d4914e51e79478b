using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class StatutoryHolidaysItemCollectionCreator : Singleton<StatutoryHolidaysItemCollectionCreator>, IBOCollectionCreator<StatutoryHolidaysItemCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public StatutoryHolidaysItemCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            StatutoryHolidaysItemCollection collection = new StatutoryHolidaysItemCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
