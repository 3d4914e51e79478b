using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class HostCreator : Singleton<HostCreator>, IBusinessObjectCreator<Host>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public Host Create(int id, Context context = null)
        {
            var bo = new Host(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public Host Create(JCAttributeCollection attributes, Context context = null)
        {
            return new Host(attributes, context);
        }
    }
}
