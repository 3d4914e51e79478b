using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class OtherNameCollectionCreator : Singleton<OtherNameCollectionCreator>, IBOCollectionCreator<OtherNameCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public OtherNameCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            OtherNameCollection collection = new OtherNameCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
