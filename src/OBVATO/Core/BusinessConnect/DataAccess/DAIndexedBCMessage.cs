using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessConnect.DataAccess
{
    /// <summary>
    /// Data access to the search index of the messages.
    /// </summary>
    internal class DAIndexedBCMessage : DAIndexedDataBase
    {
        public DAIndexedBCMessage(DbStorage storage)
            : base(BusinessConnectIndexedEntity.Message, storage)
        {
        }
    }
}
