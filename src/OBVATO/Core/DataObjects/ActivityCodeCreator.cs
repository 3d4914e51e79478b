using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityCodeCreator : Singleton<ActivityCodeCreator>, IBusinessObjectCreator<ActivityCode>
    {
        /// <summary>
        /// The activity code read by id; null when it cannot be read.
        /// </summary>
        public ActivityCode Create(int id, Context context)
        {
            ActivityCode item = new ActivityCode(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityCode Create(JCAttributeCollection attributes, Context context)
        {
            return new ActivityCode(attributes, context);
        }
    }
}
