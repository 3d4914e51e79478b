/*
 * Builds IdNumber objects, either loaded from storage by id or wrapped around attributes that were
 * already read; the explicit non-generic members forward to the typed ones, so one singleton
 * serves both interfaces.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IdNumberCreator : Singleton<IdNumberCreator>, IBusinessObjectCreator<IdNumber>, IBusinessObjectCreator
    {
        /// <summary>
        /// The identification number read by id; null when it cannot be read.
        /// </summary>
        public IdNumber Create(int id, Context context)
        {
            IdNumber number = new IdNumber(id, context);
            // A load that does not return Success gives null, not a partly filled object.
            return number.Load() == Status.Success ? number : null;
        }

        public IdNumber Create(JCAttributeCollection attributes, Context context)
        {
            return new IdNumber(attributes, context);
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
