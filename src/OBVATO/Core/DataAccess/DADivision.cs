using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a division of a country (province, state): one row of its table per object.
    /// </summary>
    internal class DADivision : DataAccessBase
    {
        public DADivision(DbStorage storage)
            : base(BusinessEntity.Division, storage)
        {
        }
    }
}
