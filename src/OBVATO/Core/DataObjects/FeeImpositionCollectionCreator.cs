using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeeImpositionCollectionCreator : Singleton<FeeImpositionCollectionCreator>, IBOCollectionCreator<FeeImpositionCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public FeeImpositionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FeeImpositionCollection collection = new FeeImpositionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
