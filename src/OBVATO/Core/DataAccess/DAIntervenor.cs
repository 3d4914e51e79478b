using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an intervenor of a matter: one row of its table per object.
    /// </summary>
    internal class DAIntervenor : DataAccessBase
    {
        public DAIntervenor(DbStorage storage)
            : base(MatterEntity.Intervenor, storage)
        {
        }
    }
}
