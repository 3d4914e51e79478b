using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the ClientUpdate records.
    /// </summary>
    internal class DAClientUpdate : DataAccessBase
    {
        public DAClientUpdate(DbStorage storage)
            : base(LicensingEntity.ClientUpdate, storage)
        {
        }
    }
}
