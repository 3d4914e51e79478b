using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ReferencementCollectionCreator : Singleton<ReferencementCollectionCreator>, IBOCollectionCreator<ReferencementCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public ReferencementCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ReferencementCollection collection = new ReferencementCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
