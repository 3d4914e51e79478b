using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedMatterActorCollectionCreator : Singleton<AuthorizedMatterActorCollectionCreator>, IBOCollectionCreator<AuthorizedMatterActorCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public AuthorizedMatterActorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            AuthorizedMatterActorCollection collection = new AuthorizedMatterActorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
