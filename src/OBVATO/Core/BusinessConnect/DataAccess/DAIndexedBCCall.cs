using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessConnect.DataAccess
{
    /// <summary>
    /// Data access to the search index of the calls.
    /// </summary>
    internal class DAIndexedBCCall : DAIndexedDataBase
    {
        public DAIndexedBCCall(DbStorage storage)
            : base(BusinessConnectIndexedEntity.Call, storage)
        {
        }
    }
}
