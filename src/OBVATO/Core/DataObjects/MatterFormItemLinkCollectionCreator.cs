using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterFormItemLinkCollectionCreator : Singleton<MatterFormItemLinkCollectionCreator>, IBOCollectionCreator<MatterFormItemLinkCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new or the parameter is
        /// false: an answer's own Children, which the load of the filled form's answers fills
        /// (HierarchicalBusinessObjectCollection).
        /// </summary>
        public MatterFormItemLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            MatterFormItemLinkCollection collection = new MatterFormItemLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew && !Equals(parameter, false))
                collection.Load();
            return collection;
        }
    }
}
