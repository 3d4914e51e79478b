using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a referral of a client or matter by an actor: one row of its table per object.
    /// </summary>
    internal class DAReferencement : DataAccessBase
    {
        public DAReferencement(DbStorage storage)
            : base(MatterEntity.Referencement, storage)
        {
        }
    }
}
