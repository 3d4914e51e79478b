/*
 * Creates Intervenor objects, either by reading one by id or by wrapping an attribute set that was
 * already read. It answers the non-generic IBusinessObjectCreator through explicit implementations
 * that forward to the typed methods.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IntervenorCreator : Singleton<IntervenorCreator>, IBusinessObjectCreator<Intervenor>, IBusinessObjectCreator
    {
        /// <summary>
        /// The intervenor read by id; null when it cannot be read.
        /// </summary>
        public Intervenor Create(int id, Context context)
        {
            Intervenor intervenor = new Intervenor(id, context);
            // Load is called once on the new object, and any result other than Status.Success
            // makes the method return null, so every caller must test for null.
            return intervenor.Load() == Status.Success ? intervenor : null;
        }

        public Intervenor Create(JCAttributeCollection attributes, Context context)
        {
            return new Intervenor(attributes, context);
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
