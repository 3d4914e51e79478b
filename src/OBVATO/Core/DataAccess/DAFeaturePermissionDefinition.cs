using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the definition of a feature permission: one row of its table per object.
    /// </summary>
    internal class DAFeaturePermissionDefinition : DataAccessBase
    {
        public DAFeaturePermissionDefinition(DbStorage storage)
            : base(CoreLoginEntity.FeaturePermissionDefinition, storage)
        {
        }
    }
}
