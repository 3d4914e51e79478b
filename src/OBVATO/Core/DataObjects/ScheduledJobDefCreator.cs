using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ScheduledJobDefCreator : Singleton<ScheduledJobDefCreator>, IBusinessObjectCreator<ScheduledJobDef>
    {
        /// <summary>
        /// The definition read by id; null when it cannot be read.
        /// </summary>
        public ScheduledJobDef Create(int id, Context context)
        {
            ScheduledJobDef item = new ScheduledJobDef(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ScheduledJobDef Create(JCAttributeCollection attributes, Context context)
        {
            return new ScheduledJobDef(attributes, context);
        }
    }
}
