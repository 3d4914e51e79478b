/*
 * Builds a logging-detail collection tied to a parent object and loads its rows straight away
 * unless the parent is new, when it comes back empty.
 */
using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectLoggingDetailCollectionCreator : Singleton<BusinessObjectLoggingDetailCollectionCreator>, IBOCollectionCreator<BusinessObjectLoggingDetailCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public BusinessObjectLoggingDetailCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            BusinessObjectLoggingDetailCollection collection = new BusinessObjectLoggingDetailCollection(parent, parentIdAttribute, assignParentTracker, context);
            // The parent must not be null, since IsNew is read on it.
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
