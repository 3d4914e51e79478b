/*
 * Builds LicensingItemCode objects for collections, either by loading one record by id or from
 * attribute values already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class LicensingItemCodeCreator : Singleton<LicensingItemCodeCreator>, IBusinessObjectCreator<LicensingItemCode>
    {
        /// <summary>
        /// Null when the record can't be loaded.
        /// </summary>
        public LicensingItemCode Create(int id, Context context = null)
        {
            var bo = new LicensingItemCode(id, context);
            // Any status other than Success yields null, so callers must test the result before
            // using it.
            if (bo.Load() != Status.Success)
                return null;
            return bo;
        }

        public LicensingItemCode Create(JCAttributeCollection attributes, Context context = null)
        {
            return new LicensingItemCode(attributes, context);
        }
    }
}
