using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a share transaction: one row of its table per object.
    /// </summary>
    internal class DAShareTransaction : DataAccessBase
    {
        public DAShareTransaction(DbStorage storage)
            : base(CorporateEntities.ShareTransaction, storage)
        {
        }
    }
}
