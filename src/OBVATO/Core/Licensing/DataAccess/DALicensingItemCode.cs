using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the LicensingItemCode records.
    /// </summary>
    internal class DALicensingItemCode : DataAccessBase
    {
        public DALicensingItemCode(DbStorage storage)
            : base(LicensingEntity.LicensingItemCode, storage)
        {
        }
    }
}
