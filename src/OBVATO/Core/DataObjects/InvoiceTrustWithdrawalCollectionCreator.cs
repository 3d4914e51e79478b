using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceTrustWithdrawalCollectionCreator : Singleton<InvoiceTrustWithdrawalCollectionCreator>, IBOCollectionCreator<InvoiceTrustWithdrawalCollection>
    {
        /// <summary>
        /// The trust funds reserved for the parent invoice, read at once unless the parent is new.
        /// </summary>
        public InvoiceTrustWithdrawalCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            InvoiceTrustWithdrawalCollection collection = new InvoiceTrustWithdrawalCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
