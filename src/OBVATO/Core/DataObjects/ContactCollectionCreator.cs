using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ContactCollectionCreator : Singleton<ContactCollectionCreator>, IBOCollectionCreator<ContactCollection>
    {
        /// <summary>
        /// The contacts of the parent, read at once unless the parent is new.
        /// </summary>
        public ContactCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ContactCollection collection = new ContactCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
