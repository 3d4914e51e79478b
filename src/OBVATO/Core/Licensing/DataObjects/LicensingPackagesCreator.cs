/*
 * Builds LicensingPackage objects for the collection base, either by id with a load from storage
 * or from attribute values already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class LicensingPackagesCreator : Singleton<LicensingPackagesCreator>, IBusinessObjectCreator<LicensingPackage>
    {
        /// <summary>
        /// Null when the record can't be loaded.
        /// </summary>
        public LicensingPackage Create(int id, Context context = null)
        {
            var bo = new LicensingPackage(id, context);
            // A failed load shows only as a null result, since the status itself is not passed on.
            if (bo.Load() != Status.Success)
                return null;
            return bo;
        }

        public LicensingPackage Create(JCAttributeCollection attributes, Context context = null)
        {
            return new LicensingPackage(attributes, context);
        }
    }
}
