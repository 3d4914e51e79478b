using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SubLedgerTransactionCollectionCreator : Singleton<SubLedgerTransactionCollectionCreator>, IBOCollectionCreator<SubLedgerTransactionCollection>
    {
        /// <summary>
        /// The transactions of the parent (a matter), read at once unless the parent is new.
        /// </summary>
        public SubLedgerTransactionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            SubLedgerTransactionCollection collection = new SubLedgerTransactionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
