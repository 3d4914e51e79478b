using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JobLogCreator : Singleton<JobLogCreator>, IBusinessObjectCreator<JobLog>
    {
        /// <summary>
        /// The log read by id; null when it cannot be read.
        /// </summary>
        public JobLog Create(int id, Context context)
        {
            JobLog item = new JobLog(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JobLog Create(JCAttributeCollection attributes, Context context)
        {
            return new JobLog(attributes, context);
        }
    }
}
