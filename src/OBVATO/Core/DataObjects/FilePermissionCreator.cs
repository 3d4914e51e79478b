using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FilePermissionCreator : Singleton<FilePermissionCreator>, IBusinessObjectCreator<FilePermission>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FilePermission Create(int id, Context context)
        {
            FilePermission item = new FilePermission(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FilePermission Create(JCAttributeCollection attributes, Context context)
        {
            return new FilePermission(attributes, context);
        }
    }
}
