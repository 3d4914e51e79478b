using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class TaxRateCollectionCreator : Singleton<TaxRateCollectionCreator>, IBOCollectionCreator<TaxRateCollection>
    {
        /// <summary>
        /// The rates of the parent tax, read at once unless the parent is new.
        /// </summary>
        public TaxRateCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            TaxRateCollection collection = new TaxRateCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
