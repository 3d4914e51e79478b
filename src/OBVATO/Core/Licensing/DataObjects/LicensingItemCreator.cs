/*
 * Builds LicensingItem objects for LicensingItemCollection, either by loading a record by id or
 * from attribute values already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class LicensingItemCreator : Singleton<LicensingItemCreator>, IBusinessObjectCreator<LicensingItem>
    {
        /// <summary>
        /// Null when the record can't be loaded.
        /// </summary>
        public LicensingItem Create(int id, Context context = null)
        {
            var bo = new LicensingItem(id, context);
            // Any load status other than Success returns null, so callers must check the result.
            if (bo.Load() != Status.Success)
                return null;
            return bo;
        }

        public LicensingItem Create(JCAttributeCollection attributes, Context context = null)
        {
            return new LicensingItem(attributes, context);
        }
    }
}
