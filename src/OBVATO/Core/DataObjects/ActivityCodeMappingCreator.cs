using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityCodeMappingCreator : Singleton<ActivityCodeMappingCreator>, IBusinessObjectCreator<ActivityCodeMapping>
    {
        /// <summary>
        /// The activity code mapping read by id; null when it cannot be read.
        /// </summary>
        public ActivityCodeMapping Create(int id, Context context)
        {
            ActivityCodeMapping item = new ActivityCodeMapping(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityCodeMapping Create(JCAttributeCollection attributes, Context context)
        {
            return new ActivityCodeMapping(attributes, context);
        }
    }
}
