using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityTimeCreator : Singleton<ActivityTimeCreator>, IBusinessObjectCreator<ActivityTime>
    {
        /// <summary>
        /// The time entry read by id; null when it cannot be read.
        /// </summary>
        public ActivityTime Create(int id, Context context)
        {
            ActivityTime item = new ActivityTime(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityTime Create(JCAttributeCollection attributes, Context context)
        {
            return new ActivityTime(attributes, context);
        }
    }
}
