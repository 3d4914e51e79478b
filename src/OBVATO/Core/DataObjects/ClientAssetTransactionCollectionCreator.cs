using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClientAssetTransactionCollectionCreator : Singleton<ClientAssetTransactionCollectionCreator>, IBOCollectionCreator<ClientAssetTransactionCollection>
    {
        /// <summary>
        /// The moves of the parent asset, read at once unless the parent is new.
        /// </summary>
        public ClientAssetTransactionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ClientAssetTransactionCollection collection = new ClientAssetTransactionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
