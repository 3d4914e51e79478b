using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DataPermissionCreator : Singleton<DataPermissionCreator>, IBusinessObjectCreator<DataPermission>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public DataPermission Create(int id, Context context)
        {
            DataPermission item = new DataPermission(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public DataPermission Create(JCAttributeCollection attributes, Context context)
        {
            return new DataPermission(attributes, context);
        }
    }
}
