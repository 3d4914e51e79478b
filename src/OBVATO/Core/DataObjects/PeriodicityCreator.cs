/*
 * Makes Periodicity objects, either by reading one by id or by wrapping attributes already read.
 * It serves both the typed creator interface and the untyped one, which returns a plain
 * BusinessObject.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PeriodicityCreator : Singleton<PeriodicityCreator>, IBusinessObjectCreator<Periodicity>, IBusinessObjectCreator
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Periodicity Create(int id, Context context)
        {
            Periodicity item = new Periodicity(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Periodicity Create(JCAttributeCollection attributes, Context context)
        {
            // No storage read happens here.
            return new Periodicity(attributes, context);
        }

        /// <summary>
        /// The untyped interface forwards to the typed method, so a failed read gives null here
        /// too.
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
