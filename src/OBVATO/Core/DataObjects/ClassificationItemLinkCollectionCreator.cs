using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemLinkCollectionCreator : Singleton<ClassificationItemLinkCollectionCreator>, IBOCollectionCreator<ClassificationItemLinkCollection>
    {
        /// <summary>
        /// The classification links of the parent, read at once unless the parent is new.
        /// </summary>
        public ClassificationItemLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ClassificationItemLinkCollection collection = new ClassificationItemLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
