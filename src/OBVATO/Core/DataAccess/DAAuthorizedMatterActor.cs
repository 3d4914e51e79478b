using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an actor authorized on a matter: one row of its table per object.
    /// </summary>
    internal class DAAuthorizedMatterActor : DataAccessBase
    {
        public DAAuthorizedMatterActor(DbStorage storage)
            : base(MatterEntity.AuthorizedMatterActor, storage)
        {
        }
    }
}
