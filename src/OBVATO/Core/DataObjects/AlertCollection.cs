/*
 * Holds Alert objects. New items come from the shared AlertCreator instance and need no setup from
 * the collection. Reads and writes go through a DAAlert built on the context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AlertCollection : BusinessObjectCollection<Alert>
    {
        public AlertCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<Alert> InstanceCreator
        {
            get { return Singleton<AlertCreator>.Instance; }
        }

        protected override void InitializeInstance(Alert instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAlert(Context.Storage);
        }
    }
}
