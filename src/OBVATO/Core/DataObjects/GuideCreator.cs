/*
 * Builds Guide objects by id, with a load from storage, or from an attribute set without one. The
 * explicit non-generic members forward to the typed ones, so either interface gives the same
 * result.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GuideCreator : Singleton<GuideCreator>, IBusinessObjectCreator<Guide>, IBusinessObjectCreator
    {
        /// <summary>
        /// The guide read by id; null when it cannot be read.
        /// </summary>
        public Guide Create(int id, Context context)
        {
            Guide item = new Guide(id, context);
            // Any status other than Success gives null, so callers must check for it.
            return item.Load() == Status.Success ? item : null;
        }

        public Guide Create(JCAttributeCollection attributes, Context context)
        {
            return new Guide(attributes, context);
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
