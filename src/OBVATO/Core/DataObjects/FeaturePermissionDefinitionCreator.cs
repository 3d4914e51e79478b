/*
 * Builds FeaturePermissionDefinition objects in two ways: from an id with an immediate load, or
 * from attributes already read, with no storage access.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeaturePermissionDefinitionCreator : Singleton<FeaturePermissionDefinitionCreator>, IBusinessObjectCreator<FeaturePermissionDefinition>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FeaturePermissionDefinition Create(int id, Context context)
        {
            FeaturePermissionDefinition item = new FeaturePermissionDefinition(id, context);
            // Any status other than Success ends in null, so a caller gets either a loaded object
            // or nothing.
            return item.Load() == Status.Success ? item : null;
        }

        public FeaturePermissionDefinition Create(JCAttributeCollection attributes, Context context)
        {
            // Does not load, so the result holds only the attributes given.
            return new FeaturePermissionDefinition(attributes, context);
        }
    }
}
