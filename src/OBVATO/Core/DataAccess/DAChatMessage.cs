using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a message of a conversation: one row of its table per object.
    /// </summary>
    internal class DAChatMessage : DataAccessBase
    {
        public DAChatMessage(DbStorage storage)
            : base(BusinessEntity.ChatMessage, storage)
        {
        }
    }
}
