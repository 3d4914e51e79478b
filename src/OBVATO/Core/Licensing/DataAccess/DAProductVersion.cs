using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the ProductVersion records.
    /// </summary>
    internal class DAProductVersion : DataAccessBase
    {
        public DAProductVersion(DbStorage storage)
            : base(LicensingEntity.ProductVersion, storage)
        {
        }
    }
}
