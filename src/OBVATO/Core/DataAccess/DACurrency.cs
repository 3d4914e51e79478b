using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a currency: one row of its table per object.
    /// </summary>
    internal class DACurrency : DataAccessBase
    {
        public DACurrency(DbStorage storage)
            : base(BusinessEntity.Currency, storage)
        {
        }
    }
}
