using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed share transactions (indexed_data.sharetransaction) that the share register lists search and filter.
    /// </summary>
    internal class DAIndexedShareTransaction : DAIndexedDataBase
    {
        public DAIndexedShareTransaction(DbStorage storage)
            : base(IndexedDataEntity.ShareTransaction, storage)
        {
        }
    }
}
