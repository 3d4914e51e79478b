using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleObjectLinkCollectionCreator : Singleton<RoleObjectLinkCollectionCreator>, IBOCollectionCreator<RoleObjectLinkCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public RoleObjectLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            RoleObjectLinkCollection collection = new RoleObjectLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
