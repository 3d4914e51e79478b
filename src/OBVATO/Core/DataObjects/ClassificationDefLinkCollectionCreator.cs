using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationDefLinkCollectionCreator : Singleton<ClassificationDefLinkCollectionCreator>, IBOCollectionCreator<ClassificationDefLinkCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public ClassificationDefLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ClassificationDefLinkCollection collection = new ClassificationDefLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
