/*
 * Makes Planning objects, either by reading one by id or by wrapping attributes already read. It
 * serves both the typed creator interface and the untyped one, which returns BusinessObject.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PlanningCreator : Singleton<PlanningCreator>, IBusinessObjectCreator<Planning>, IBusinessObjectCreator
    {
        /// <summary>
        /// The planning read by id; null when it cannot be read.
        /// </summary>
        public Planning Create(int id, Context context)
        {
            Planning item = new Planning(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Planning Create(JCAttributeCollection attributes, Context context)
        {
            // No storage read happens here.
            return new Planning(attributes, context);
        }

        /// <summary>
        /// Forwards to the typed method, so a failed read gives null through this interface too.
        /// </summary>
        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        /// <summary>
        /// Forwards to the typed attribute overload.
        /// </summary>
        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
