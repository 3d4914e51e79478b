using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a permission of a role on a feature: one row of its table per object.
    /// </summary>
    internal class DAFeaturePermission : DataAccessBase
    {
        public DAFeaturePermission(DbStorage storage)
            : base(CoreLoginEntity.FeaturePermission, storage)
        {
        }
    }
}
