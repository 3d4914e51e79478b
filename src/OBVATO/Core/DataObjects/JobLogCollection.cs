/*
 * Serves JobLog rows to the generic BusinessObjectCollection through the JobLogCreator singleton
 * and a DAJobLog on the context's storage. It has only the context constructor, so it cannot be
 * scoped to a parent object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JobLogCollection : BusinessObjectCollection<JobLog>
    {
        public JobLogCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<JobLog> InstanceCreator
        {
            get { return Singleton<JobLogCreator>.Instance; }
        }

        protected override void InitializeInstance(JobLog instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJobLog(Context.Storage);
        }
    }
}
