using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeeCollectionCreator : Singleton<FeeCollectionCreator>, IBOCollectionCreator<FeeCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public FeeCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FeeCollection collection = new FeeCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
