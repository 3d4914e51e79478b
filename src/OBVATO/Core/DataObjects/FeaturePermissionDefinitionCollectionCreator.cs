/*
 * Builds the definition collection of a parent object and fills it from storage straight away, so
 * callers get it already loaded.
 */
using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeaturePermissionDefinitionCollectionCreator : Singleton<FeaturePermissionDefinitionCollectionCreator>, IBOCollectionCreator<FeaturePermissionDefinitionCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public FeaturePermissionDefinitionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FeaturePermissionDefinitionCollection collection = new FeaturePermissionDefinitionCollection(parent, parentIdAttribute, assignParentTracker, context);
            // A new parent has no stored rows yet, so the read is skipped and the collection is
            // left unread; the parameter argument is not used.
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
