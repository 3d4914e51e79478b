using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PhoneCollectionCreator : Singleton<PhoneCollectionCreator>, IBOCollectionCreator<PhoneCollection>
    {
        /// <summary>
        /// The phone numbers of the parent, read at once unless the parent is new.
        /// </summary>
        public PhoneCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            PhoneCollection collection = new PhoneCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
