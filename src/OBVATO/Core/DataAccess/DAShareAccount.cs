using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a share account: one row of its table per object.
    /// </summary>
    internal class DAShareAccount : DataAccessBase
    {
        public DAShareAccount(DbStorage storage)
            : base(CorporateEntities.ShareAccount, storage)
        {
        }
    }
}
