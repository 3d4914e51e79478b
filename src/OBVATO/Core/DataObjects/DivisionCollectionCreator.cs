using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DivisionCollectionCreator : Singleton<DivisionCollectionCreator>, IBOCollectionCreator<DivisionCollection>
    {
        /// <summary>
        /// The divisions of the parent country, read at once unless the country is new.
        /// </summary>
        public DivisionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            DivisionCollection collection = new DivisionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
