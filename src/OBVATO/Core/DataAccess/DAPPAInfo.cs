using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the pre-authorized payment information of a client: one row of its table per object.
    /// </summary>
    internal class DAPPAInfo : DataAccessBase
    {
        public DAPPAInfo(DbStorage storage)
            : base(LedgerEntity.PPAInfo, storage)
        {
        }
    }
}
