using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class BankInfoCollectionCreator : Singleton<BankInfoCollectionCreator>, IBOCollectionCreator<BankInfoCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public BankInfoCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            BankInfoCollection collection = new BankInfoCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
