using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CitizenshipCollectionCreator : Singleton<CitizenshipCollectionCreator>, IBOCollectionCreator<CitizenshipCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public CitizenshipCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            CitizenshipCollection collection = new CitizenshipCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
