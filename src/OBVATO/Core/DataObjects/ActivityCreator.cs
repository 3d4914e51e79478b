/*
 * Builds Activity objects in two ways, by reading one by id or by wrapping attributes already at
 * hand, and offers both through the typed and the untyped creator interfaces so any caller gets
 * the same result.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityCreator : Singleton<ActivityCreator>, IBusinessObjectCreator<Activity>, IBusinessObjectCreator
    {
        /// <summary>
        /// The activity read by id; null when it cannot be read.
        /// </summary>
        public Activity Create(int id, Context context)
        {
            Activity item = new Activity(id, context);
            // Anything but Status.Success from Load gives null, so callers must handle a null
            // activity for an id that cannot be read.
            return item.Load() == Status.Success ? item : null;
        }

        public Activity Create(JCAttributeCollection attributes, Context context)
        {
            // No load happens here: the object takes the given attributes as they are.
            return new Activity(attributes, context);
        }

        /// <summary>
        /// The untyped forms forward to the typed methods, so both paths behave alike.
        /// </summary>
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
