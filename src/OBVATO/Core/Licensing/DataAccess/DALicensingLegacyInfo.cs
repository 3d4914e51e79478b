/*
 * Binds the shared DataAccessBase to the LicensingLegacyInfo licensing entity and adds no members
 * beyond its constructor.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the LicensingLegacyInfo records.
    /// </summary>
    internal class DALicensingLegacyInfo : DataAccessBase
    {
        /// <summary>
        /// Passes the caller's DbStorage straight to the base class with the entity, so access goes
        /// through whichever storage is supplied.
        /// </summary>
        public DALicensingLegacyInfo(DbStorage storage)
            : base(LicensingEntity.LicensingLegacyInfo, storage)
        {
        }
    }
}
