using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an actor of the corporate records: one row of its table per object.
    /// </summary>
    internal class DACorpoActor : DataAccessBase
    {
        public DACorpoActor(DbStorage storage)
            : base(CorporateEntities.CorpoActor, storage)
        {
        }
    }
}
