/*
 * Loads and holds service information records, built by ServiceInfoCreator and read through
 * DAServiceInfo; it can only be built without a parent, and loaded items are left exactly as read.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ServiceInfoCollection : BusinessObjectCollection<ServiceInfo>
    {
        public ServiceInfoCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<ServiceInfo> InstanceCreator
        {
            get { return Singleton<ServiceInfoCreator>.Instance; }
        }

        protected override void InitializeInstance(ServiceInfo instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAServiceInfo(Context.Storage);
        }
    }
}
