using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SubLedgerDistributionCollectionCreator : Singleton<SubLedgerDistributionCollectionCreator>, IBOCollectionCreator<SubLedgerDistributionCollection>
    {
        /// <summary>
        /// The distribution lines of the parent transaction, read at once unless the parent is new.
        /// </summary>
        public SubLedgerDistributionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            SubLedgerDistributionCollection collection = new SubLedgerDistributionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
