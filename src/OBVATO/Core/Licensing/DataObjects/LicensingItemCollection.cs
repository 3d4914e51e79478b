/*
 * Serves LicensingItem objects to the collection base. It supplies the creator singleton, a
 * DALicensingItem over the context's storage, and a setup step that ties new items to their
 * package.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataAccess;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class LicensingItemCollection : BusinessObjectCollection<LicensingItem>
    {
        public LicensingItemCollection(Context context = null)
            : base(context)
        {
        }

        public LicensingItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<LicensingItem> InstanceCreator
        {
            get { return LicensingItemCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DALicensingItem(Context.Storage);
        }

        /// <summary>
        /// When Parent is null or not a LicensingPackage, the as-cast gives null and PackageRef is
        /// left as it is. Unlike the other licensing collections, this one makes no tracker link.
        /// </summary>
        protected override void InitializeInstance(LicensingItem instance)
        {
            // Items created in a package collection belong to that package.
            var package = Parent as LicensingPackage;
            if (package != null)
                instance.PackageRef = package;
        }
    }
}
