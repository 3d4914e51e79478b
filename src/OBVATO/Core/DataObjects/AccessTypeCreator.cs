using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AccessTypeCreator : Singleton<AccessTypeCreator>, IBusinessObjectCreator<AccessType>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public AccessType Create(int id, Context context)
        {
            AccessType item = new AccessType(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public AccessType Create(JCAttributeCollection attributes, Context context)
        {
            return new AccessType(attributes, context);
        }
    }
}
