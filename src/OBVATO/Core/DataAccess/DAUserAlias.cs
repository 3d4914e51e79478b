using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an alias of a login (business.user_alias): one row of its table per object.
    /// </summary>
    internal class DAUserAlias : DataAccessBase
    {
        public DAUserAlias(DbStorage storage)
            : base(CoreLoginEntity.UserAlias, storage)
        {
        }
    }
}
