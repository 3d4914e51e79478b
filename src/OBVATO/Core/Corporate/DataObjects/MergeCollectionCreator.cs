using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class MergeCollectionCreator : Singleton<MergeCollectionCreator>, IBOCollectionCreator<MergeCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public MergeCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            MergeCollection collection = new MergeCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
