using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ServiceInfoCreator : Singleton<ServiceInfoCreator>, IBusinessObjectCreator<ServiceInfo>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ServiceInfo Create(int id, Context context)
        {
            ServiceInfo item = new ServiceInfo(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ServiceInfo Create(JCAttributeCollection attributes, Context context)
        {
            return new ServiceInfo(attributes, context);
        }
    }
}
