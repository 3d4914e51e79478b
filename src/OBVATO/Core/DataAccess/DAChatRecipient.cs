using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a recipient of a message of a conversation: one row of its table per object.
    /// </summary>
    internal class DAChatRecipient : DataAccessBase
    {
        public DAChatRecipient(DbStorage storage)
            : base(BusinessEntity.ChatRecipient, storage)
        {
        }
    }
}
