using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorpoActorCollectionCreator : Singleton<CorpoActorCollectionCreator>, IBOCollectionCreator<CorpoActorCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public CorpoActorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            CorpoActorCollection collection = new CorpoActorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
