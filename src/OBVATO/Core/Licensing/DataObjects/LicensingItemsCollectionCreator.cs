using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
    /// <summary>
    /// Creates the items of a licensing package (the items whose PackageId is the package's id).
    /// </summary>
    public class LicensingItemsCollectionCreator : Singleton<LicensingItemsCollectionCreator>, IBOCollectionCreator<LicensingItemCollection>
    {
        public LicensingItemCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null, object parameter = null)
        {
            var collection = new LicensingItemCollection(parent, parentIdAttribute, assignParentTracker, context);
            // A new package has no stored items yet.
            if (!parent.IsNew)
            {
                collection.Load();
            }
            return collection;
        }
    }
}
