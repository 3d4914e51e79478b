using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IdNumberCollectionCreator : Singleton<IdNumberCollectionCreator>, IBOCollectionCreator<IdNumberCollection>
    {
        /// <summary>
        /// The identification numbers of the parent, read at once unless the parent is new.
        /// </summary>
        public IdNumberCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            IdNumberCollection collection = new IdNumberCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
