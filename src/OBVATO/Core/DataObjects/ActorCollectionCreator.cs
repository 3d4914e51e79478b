using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActorCollectionCreator : Singleton<ActorCollectionCreator>, IBOCollectionCreator<ActorCollection>
    {
        /// <summary>
        /// The actors under the parent, read at once unless the parent is new.
        /// </summary>
        public ActorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ActorCollection collection = new ActorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
