/*
 * Makes Incorporator objects for one shared singleton, either by reading one by its id or by
 * wrapping attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class IncorporatorCreator : Singleton<IncorporatorCreator>, IBusinessObjectCreator<Incorporator>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Incorporator Create(int id, Context context)
        {
            Incorporator item = new Incorporator(id, context);
            // Any load status other than Success gives null, so callers must check for null.
            return item.Load() == Status.Success ? item : null;
        }

        public Incorporator Create(JCAttributeCollection attributes, Context context)
        {
            // Nothing is read here; the attributes are used as they are.
            return new Incorporator(attributes, context);
        }
    }
}
