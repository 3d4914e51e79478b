/*
 * Builds supplier records either by reading one by id, with null when the load does not succeed,
 * or from attributes already read. It also implements the non-generic creator interface, so code
 * that knows only BusinessObject can use it. Those two methods forward to the typed ones with the
 * same null result.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SupplierBOCreator : Singleton<SupplierBOCreator>, IBusinessObjectCreator<SupplierBO>, IBusinessObjectCreator
    {
        /// <summary>
        /// The supplier record read by id; null when it cannot be read.
        /// </summary>
        public SupplierBO Create(int id, Context context)
        {
            SupplierBO item = new SupplierBO(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public SupplierBO Create(JCAttributeCollection attributes, Context context)
        {
            return new SupplierBO(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
