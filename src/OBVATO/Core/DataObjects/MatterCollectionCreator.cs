using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterCollectionCreator : Singleton<MatterCollectionCreator>, IBOCollectionCreator<MatterCollection>
    {
        /// <summary>
        /// The children of the parent matter, read at once unless the parent is new.
        /// </summary>
        public MatterCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            MatterCollection collection = new MatterCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
