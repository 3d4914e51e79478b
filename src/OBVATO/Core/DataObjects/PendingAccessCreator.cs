using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PendingAccessCreator : Singleton<PendingAccessCreator>, IBusinessObjectCreator<PendingAccess>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public PendingAccess Create(int id, Context context = null)
        {
            var bo = new PendingAccess(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public PendingAccess Create(JCAttributeCollection attributes, Context context = null)
        {
            return new PendingAccess(attributes, context);
        }
    }
}
