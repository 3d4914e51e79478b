using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a changed value of an entry of the history of a business object: one row of its table per object.
    /// </summary>
    internal class DABusinessObjectLoggingDetail : DataAccessBase
    {
        public DABusinessObjectLoggingDetail(DbStorage storage)
            : base(AuditEntity.BusinessObjectLoggingDetail, storage)
        {
        }
    }
}
