using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a fee: one row of its table per object.
    /// </summary>
    internal class DAFee : DataAccessBase
    {
        public DAFee(DbStorage storage)
            : base(BusinessEntity.Fee, storage)
        {
        }
    }
}
