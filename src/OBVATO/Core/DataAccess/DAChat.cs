using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a conversation (chat) about an object: one row of its table per object.
    /// </summary>
    internal class DAChat : DataAccessBase
    {
        public DAChat(DbStorage storage)
            : base(BusinessEntity.Chat, storage)
        {
        }
    }
}
