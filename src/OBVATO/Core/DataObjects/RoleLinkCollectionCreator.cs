using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class RoleLinkCollectionCreator : Singleton<RoleLinkCollectionCreator>, IBOCollectionCreator<RoleLinkCollection>
    {
        /// <summary>
        /// The profiles of the parent login, read at once unless the parent is new.
        /// </summary>
        public RoleLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            RoleLinkCollection collection = new RoleLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
