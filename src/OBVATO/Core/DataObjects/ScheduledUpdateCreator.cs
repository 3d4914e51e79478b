using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ScheduledUpdateCreator : Singleton<ScheduledUpdateCreator>, IBusinessObjectCreator<ScheduledUpdate>
    {
        /// <summary>
        /// Loads the scheduled update of this id; null when it does not load.
        /// </summary>
        public ScheduledUpdate Create(int id, Context context = null)
        {
            var bo = new ScheduledUpdate(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public ScheduledUpdate Create(JCAttributeCollection attributes, Context context = null)
        {
            return new ScheduledUpdate(attributes, context);
        }
    }
}
