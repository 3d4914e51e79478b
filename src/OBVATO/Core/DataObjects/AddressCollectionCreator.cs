using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AddressCollectionCreator : Singleton<AddressCollectionCreator>, IBOCollectionCreator<AddressCollection>
    {
        /// <summary>
        /// The addresses of the parent, read at once unless the parent is new.
        /// </summary>
        public AddressCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            AddressCollection collection = new AddressCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
