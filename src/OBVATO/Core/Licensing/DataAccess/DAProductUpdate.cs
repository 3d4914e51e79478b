using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the ProductUpdate records.
    /// </summary>
    internal class DAProductUpdate : DataAccessBase
    {
        public DAProductUpdate(DbStorage storage)
            : base(LicensingEntity.ProductUpdate, storage)
        {
        }
    }
}
