using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a participant of a conversation: one row of its table per object.
    /// </summary>
    internal class DAChatParticipant : DataAccessBase
    {
        public DAChatParticipant(DbStorage storage)
            : base(BusinessEntity.ChatParticipant, storage)
        {
        }
    }
}
