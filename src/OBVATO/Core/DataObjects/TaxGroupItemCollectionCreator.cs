using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class TaxGroupItemCollectionCreator : Singleton<TaxGroupItemCollectionCreator>, IBOCollectionCreator<TaxGroupItemCollection>
    {
        /// <summary>
        /// The taxes of the parent group, read at once unless the parent is new.
        /// </summary>
        public TaxGroupItemCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            TaxGroupItemCollection collection = new TaxGroupItemCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
