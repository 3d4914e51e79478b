using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SubLedgerTransactionPayorCollectionCreator : Singleton<SubLedgerTransactionPayorCollectionCreator>, IBOCollectionCreator<SubLedgerTransactionPayorCollection>
    {
        /// <summary>
        /// The payors of the parent transaction, read at once unless the parent is new.
        /// </summary>
        public SubLedgerTransactionPayorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            SubLedgerTransactionPayorCollection collection = new SubLedgerTransactionPayorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
