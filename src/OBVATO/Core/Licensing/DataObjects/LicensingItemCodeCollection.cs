/*
 * Serves LicensingItemCode objects to the business object collection base. It supplies the creator
 * singleton that builds them, a data access object over the context's storage that reads and
 * writes them, and the tracker link that each instance gets.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataAccess;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class LicensingItemCodeCollection : BusinessObjectCollection<LicensingItemCode>
    {
        public LicensingItemCodeCollection(Context context = null)
            : base(context)
        {
        }

        public LicensingItemCodeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<LicensingItemCode> InstanceCreator
        {
            get { return LicensingItemCodeCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call makes a new DALicensingItemCode bound to the Storage of the collection's
            // Context.
            return new DALicensingItemCode(Context.Storage);
        }

        protected override void InitializeInstance(LicensingItemCode instance)
        {
            // A new item is tracked with the collection.
            instance.Tracker.ParentTracker = Tracker;
        }
    }
}
