using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the LicensingItem records.
    /// </summary>
    internal class DALicensingItem : DataAccessBase
    {
        public DALicensingItem(DbStorage storage)
            : base(LicensingEntity.LicensingItem, storage)
        {
        }
    }
}
