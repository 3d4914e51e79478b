using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JobDefCreator : Singleton<JobDefCreator>, IBusinessObjectCreator<JobDef>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JobDef Create(int id, Context context)
        {
            JobDef item = new JobDef(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JobDef Create(JCAttributeCollection attributes, Context context)
        {
            return new JobDef(attributes, context);
        }
    }
}
