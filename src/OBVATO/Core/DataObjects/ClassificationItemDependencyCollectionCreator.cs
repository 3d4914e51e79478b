/*
 * Builds a parent object's dependency collection through one shared singleton creator, linking it
 * by the given parent id attribute and filling it from storage.
 */
using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemDependencyCollectionCreator : Singleton<ClassificationItemDependencyCollectionCreator>, IBOCollectionCreator<ClassificationItemDependencyCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public ClassificationItemDependencyCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ClassificationItemDependencyCollection collection = new ClassificationItemDependencyCollection(parent, parentIdAttribute, assignParentTracker, context);
            // A new parent has not been stored yet, so there is nothing to read and the collection
            // starts empty.
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
