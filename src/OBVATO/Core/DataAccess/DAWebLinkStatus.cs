using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the status of a web link of an object: one row of its table per object.
    /// </summary>
    internal class DAWebLinkStatus : DataAccessBase
    {
        public DAWebLinkStatus(DbStorage storage)
            : base(BusinessEntity.WebLinkStatus, storage)
        {
        }
    }
}
