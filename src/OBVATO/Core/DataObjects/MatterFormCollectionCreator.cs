using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterFormCollectionCreator : Singleton<MatterFormCollectionCreator>, IBOCollectionCreator<MatterFormCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public MatterFormCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            MatterFormCollection collection = new MatterFormCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
