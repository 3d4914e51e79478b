using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectPropertyCollectionCreator : Singleton<BusinessObjectPropertyCollectionCreator>, IBOCollectionCreator<BusinessObjectPropertyCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public BusinessObjectPropertyCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            BusinessObjectPropertyCollection collection = new BusinessObjectPropertyCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
