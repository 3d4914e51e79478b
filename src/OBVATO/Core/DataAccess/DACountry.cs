using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a country: one row of its table per object.
    /// </summary>
    internal class DACountry : DataAccessBase
    {
        public DACountry(DbStorage storage)
            : base(BusinessEntity.Country, storage)
        {
        }
    }
}
