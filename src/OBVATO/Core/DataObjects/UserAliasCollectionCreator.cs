using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserAliasCollectionCreator : Singleton<UserAliasCollectionCreator>, IBOCollectionCreator<UserAliasCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public UserAliasCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            UserAliasCollection collection = new UserAliasCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
