using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GuideCollectionCreator : Singleton<GuideCollectionCreator>, IBOCollectionCreator<GuideCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public GuideCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            GuideCollection collection = new GuideCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
