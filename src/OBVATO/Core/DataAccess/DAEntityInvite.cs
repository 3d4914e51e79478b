using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access for the entity invitations (business.entity_invite).
    /// </summary>
    internal class DAEntityInvite : DataAccessBase
    {
        public DAEntityInvite(DbStorage storage) : base(MatterEntity.EntityInvite, storage) { }
    }
}
