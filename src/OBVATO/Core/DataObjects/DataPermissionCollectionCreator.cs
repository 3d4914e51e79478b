using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DataPermissionCollectionCreator : Singleton<DataPermissionCollectionCreator>, IBOCollectionCreator<DataPermissionCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public DataPermissionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            DataPermissionCollection collection = new DataPermissionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
