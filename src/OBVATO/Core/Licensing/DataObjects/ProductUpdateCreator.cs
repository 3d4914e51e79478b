/*
 * Builds ProductUpdate objects, either by loading one record by id or from attribute values
 * already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class ProductUpdateCreator : Singleton<ProductUpdateCreator>, IBusinessObjectCreator<ProductUpdate>
    {
        /// <summary>
        /// Null when the record can't be loaded.
        /// </summary>
        public ProductUpdate Create(int id, Context context = null)
        {
            var bo = new ProductUpdate(id, context);
            // Only Status.Success keeps the object, and every other status gives null, which
            // callers must test for.
            if (bo.Load() != Status.Success)
                return null;
            return bo;
        }

        public ProductUpdate Create(JCAttributeCollection attributes, Context context = null)
        {
            return new ProductUpdate(attributes, context);
        }
    }
}
