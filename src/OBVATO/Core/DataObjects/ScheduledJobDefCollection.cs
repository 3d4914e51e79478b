/*
 * Loads and holds scheduled job definitions, each built by ScheduledJobDefCreator and read through
 * DAScheduledJobDef; there is no parent constructor, and loaded items get nothing added.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ScheduledJobDefCollection : BusinessObjectCollection<ScheduledJobDef>
    {
        public ScheduledJobDefCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ScheduledJobDef> InstanceCreator
        {
            get { return Singleton<ScheduledJobDefCreator>.Instance; }
        }

        protected override void InitializeInstance(ScheduledJobDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAScheduledJobDef(Context.Storage);
        }
    }
}
