using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the LicensingPackage records.
    /// </summary>
    internal class DALicensingPackage : DataAccessBase
    {
        public DALicensingPackage(DbStorage storage)
            : base(LicensingEntity.LicensingPackage, storage)
        {
        }
    }
}
