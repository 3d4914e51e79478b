using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemCollectionCreator : Singleton<ClassificationItemCollectionCreator>, IBOCollectionCreator<ClassificationItemCollection>
    {
        /// <summary>
        /// The items of the parent classification, or the children of the parent item, read at
        /// once unless the parent is new or the parameter is false: an item's own Children, which
        /// the classification's load fills (HierarchicalBusinessObjectCollection) or its caller loads.
        /// </summary>
        public ClassificationItemCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ClassificationItemCollection collection = new ClassificationItemCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew && !Equals(parameter, false))
                collection.Load();
            return collection;
        }
    }
}
