/*
 * Builds FeaturePermission objects, either read from storage by id or wrapped around attributes
 * already at hand without a read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeaturePermissionCreator : Singleton<FeaturePermissionCreator>, IBusinessObjectCreator<FeaturePermission>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FeaturePermission Create(int id, Context context)
        {
            FeaturePermission item = new FeaturePermission(id, context);
            // Load runs before the object is returned, so any status but Success, such as a
            // missing row, gives null instead of a half-filled object.
            return item.Load() == Status.Success ? item : null;
        }

        public FeaturePermission Create(JCAttributeCollection attributes, Context context)
        {
            return new FeaturePermission(attributes, context);
        }
    }
}
