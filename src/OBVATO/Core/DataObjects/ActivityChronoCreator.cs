using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityChronoCreator : Singleton<ActivityChronoCreator>, IBusinessObjectCreator<ActivityChrono>
    {
        /// <summary>
        /// The stopwatch read by id; null when it cannot be read.
        /// </summary>
        public ActivityChrono Create(int id, Context context)
        {
            ActivityChrono item = new ActivityChrono(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityChrono Create(JCAttributeCollection attributes, Context context)
        {
            return new ActivityChrono(attributes, context);
        }
    }
}
