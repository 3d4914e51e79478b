using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterFormItemLinkCollectionCreator : Singleton<MatterFormItemLinkCollectionCreator>, IBOCollectionCreator<MatterFormItemLinkCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public MatterFormItemLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            MatterFormItemLinkCollection collection = new MatterFormItemLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
