using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an actor authorized on an actor: one row of its table per object.
    /// </summary>
    internal class DAAuthorizedActor : DataAccessBase
    {
        public DAAuthorizedActor(DbStorage storage)
            : base(BusinessEntity.AuthorizedActor, storage)
        {
        }
    }
}
