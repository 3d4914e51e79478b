using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an external mandate of a matter: one row of its table per object.
    /// </summary>
    internal class DAExternalMandate : DataAccessBase
    {
        public DAExternalMandate(DbStorage storage)
            : base(MatterEntity.ExternalMandate, storage)
        {
        }
    }
}
