using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an actor of an outside directory: one row of business.external_actor per object.
    /// </summary>
    internal class DAExternalActor : DataAccessBase
    {
        public DAExternalActor(DbStorage storage)
            : base(BusinessEntity.ExternalActor, storage)
        {
        }
    }
}
