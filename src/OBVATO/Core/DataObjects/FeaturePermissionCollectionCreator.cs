using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeaturePermissionCollectionCreator : Singleton<FeaturePermissionCollectionCreator>, IBOCollectionCreator<FeaturePermissionCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public FeaturePermissionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FeaturePermissionCollection collection = new FeaturePermissionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
