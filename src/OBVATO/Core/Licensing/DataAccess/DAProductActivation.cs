using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the ProductActivation records.
    /// </summary>
    internal class DAProductActivation : DataAccessBase
    {
        public DAProductActivation(DbStorage storage)
            : base(LicensingEntity.ProductActivation, storage)
        {
        }
    }
}
