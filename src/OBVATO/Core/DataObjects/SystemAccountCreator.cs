using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SystemAccountCreator : Singleton<SystemAccountCreator>, IBusinessObjectCreator<SystemAccount>
    {
        /// <summary>
        /// The system account read by id; null when it cannot be read.
        /// </summary>
        public SystemAccount Create(int id, Context context)
        {
            SystemAccount item = new SystemAccount(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public SystemAccount Create(JCAttributeCollection attributes, Context context)
        {
            return new SystemAccount(attributes, context);
        }
    }
}
