using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedActorCollectionCreator : Singleton<AuthorizedActorCollectionCreator>, IBOCollectionCreator<AuthorizedActorCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public AuthorizedActorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            AuthorizedActorCollection collection = new AuthorizedActorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
