using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a user login: one row of its table per object.
    /// </summary>
    internal class DAUserLogin : DataAccessBase
    {
        public DAUserLogin(DbStorage storage)
            : base(CoreLoginEntity.UserLogin, storage)
        {
        }
    }
}
